/*
 * Holds per-run state for LinkMonitor: chip, port, a cancellation source, the end time and the
 * last sample. It paces cycles to a 1000 ms interval. StartCycle must precede EndCycle in each
 * cycle, because EndCycle measures from the stopwatch restart done there.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Privito.Discovering;

namespace ValUE.Business.LinkMonitoring
{
    public class LinkMonitorSession
    {
        private const int MonitoringInterval = 1000;

        public Chip Chip { get; }
        public ushort PortID { get; }

        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
        public DateTime EndTime { get; }
        public LinkMonitorSample LastSample { get; set; }
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public LinkMonitorSession(Chip chip, ushort portID, uint? minutes)
        {
            Chip = chip;
            PortID = portID;
            // A null minutes value means the run never times out; for example, 5 gives now plus
            // five minutes.
            EndTime = minutes.HasValue ? DateTime.Now.AddMinutes((double)minutes) : DateTime.MaxValue;
        }

        public void StartCycle()
        {
            Cancellation.Token.ThrowIfCancellationRequested();
            _stopwatch.Restart();
        }

        public void EndCycle()
        {
            // A sample that took 300 ms leaves a 700 ms sleep; one taking over 1000 ms gives a
            // negative value and no sleep.
            var sleepDuration = MonitoringInterval - (int)_stopwatch.ElapsedMilliseconds;
            if (sleepDuration > 0)
            {
                Thread.Sleep(sleepDuration);
            }
        }
    }
}
