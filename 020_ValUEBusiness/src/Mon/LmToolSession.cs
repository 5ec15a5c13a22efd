/*
 * Holds one run's end time, cancellation token, interval and parameter storage, and paces the
 * loop: StartCycle checks for cancellation and restarts the stopwatch, and EndCycle sleeps for the
 * rest of the interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Privito.Discovering;

namespace ValUE.Business.Mon
{
    public class LmToolSession
    {
        private Stopwatch _stopwatch = new Stopwatch();

        public Chip Chip { get; }

        public DateTime EndTime { get; }

        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        public int Interval { get; }

        public MonParametersStorage Storage { get; }

        public String Filename { get; }

        public LmToolSession(Chip chip, int duration, int interval, List<MonParameterDefinition> definitions, string filename)
        {
            Chip = chip;
            // Duration is in minutes and fixed here, so it counts from when the session is built,
            // not from the first sample.
            EndTime = DateTime.Now.AddMinutes(duration);
            Interval = interval;
            Storage = new MonParametersStorage(definitions);
            Filename = filename;
        }

        public void StartCycle()
        {
            Cancellation.Token.ThrowIfCancellationRequested();
            _stopwatch.Restart();
        }

        public void EndCycle()
        {
            // With Interval 1000 and a cycle that took 300 ms, the thread sleeps 700 ms; a cycle
            // that took 1200 ms gives a negative delay, and the next cycle starts at once.
            var delay = Interval - (int)_stopwatch.ElapsedMilliseconds;
            if (delay > 0)
                Thread.Sleep(delay);
        }
    }
}
