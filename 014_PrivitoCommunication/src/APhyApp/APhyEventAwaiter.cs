using System;
using System.Collections.Generic;
using System.Threading;
using Privito.Communication.APhyApp;

namespace Privito.Communication
{
    /// <summary>
    /// Waits for the first app event the filter accepts; events seen before it are kept in
    /// AllEvents. APhyAppTransport fills it and sets Done.
    /// </summary>
    public class APhyEventAwaiter
    {
        public APhyEventAwaiter(Func<APhyAppMessage, bool> filter)
        {
            Filter = filter;
        }

        public Func<APhyAppMessage, bool> Filter { get; }

        public APhyAppMessage Event { get; set; }

        public List<APhyAppMessage> AllEvents { get; } = new List<APhyAppMessage>();

        public ManualResetEvent Done { get; } = new ManualResetEvent(false);
    }
}
