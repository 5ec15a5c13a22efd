/*
 * Represents one remote share as a port container holding a single port named by its URI, so
 * discovery can run on it like a local port group. When a discovery cycle ends with nothing found,
 * its tasks are stopped.
 */
using System;

using Privito.Common;
using Privito.Discovering;
using Privito.Communication;
using Privito.Communication.Sharing;

using ValUE.Common.Logging;

namespace ValUE.Business
{
    public class ShareSession : PortContainer
    {
        public ShareAddress Address { get; }
        public ShareUri Uri { get; }

        public ShareSession(string address)
        {
            Address = new ShareAddress(address);
            Uri = new ShareUri(address);
        }

        /// <summary>
        /// Rebuilt from the share address and the URI's session id on each read.
        /// </summary>
        public override string Name => (string)Address.ToShareUri(Uri.SessionId);
        public override bool IsEnabled => true;
        public override void Enable() => throw new NotImplementedException();
        public override void Disable() => throw new NotImplementedException();

        public void Free()
        {
            this.StopTasks(true);
        }

        protected override void OnDiscoveryStart()
        {
        }

        protected override void OnDiscoveryEnd()
        {
            // An empty result stops any running tasks but keeps the session in the registry.
            if (IsEmpty)
            {
                Free();
            }
        }

        /// <summary>
        /// Exactly one port, named by the URI string and given no further data.
        /// </summary>
        protected override PortInfo[] GetPorts() => new[] { new PortInfo((string)Uri, null) };
    }
}
