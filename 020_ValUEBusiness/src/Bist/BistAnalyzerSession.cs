/*
 * Paces a monitoring run: StartCycle throws once cancellation is requested and restarts the
 * stopwatch, and EndCycle sleeps out the rest of 1000 ms, e.g. 700 ms after a 300 ms cycle, or not
 * at all past 1000.
 */
using System.Diagnostics;
using System.Threading;

namespace ValUE.Business.Bist
{
    public class BistAnalyzerSession
    {
        private const int MonitoringInterval = 1000;

        private Stopwatch _stopwatch = new Stopwatch();
        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        public void StartCycle()
        {
            Cancellation.Token.ThrowIfCancellationRequested();

            _stopwatch.Restart();
        }

        public void EndCycle()
        {
            int delay = MonitoringInterval - (int)_stopwatch.ElapsedMilliseconds;
            if (delay > 0) Thread.Sleep(delay);
        }
    }
}
