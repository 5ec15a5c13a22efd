/*
 * Event data pairing a received DataMonitorSample with the DataMonitorSession it came from.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class DataMonitorSampleReceivedEventArgs : EventArgs
    {
        public DataMonitorSession Session { get; }

        public DataMonitorSample Sample { get; }

        public DataMonitorSampleReceivedEventArgs(DataMonitorSession session, DataMonitorSample sample)
        {
            Session = session;
            Sample = sample;
        }
    }
}
