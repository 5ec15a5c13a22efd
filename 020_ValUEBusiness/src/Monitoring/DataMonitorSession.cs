/*
 * Holds the state of one monitoring run for a chip: end time, output filename, cancellation
 * source, running PER and BER counters, and the alpha, beta and window settings. Callers pace
 * their work by calling StartCycle and EndCycle around each pass, which keeps passes about one
 * second apart. Reset requests are one-shot flags: a Push sets a flag, and the matching Pop
 * returns true once and clears it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public class DataMonitorSession
    {
        /// <summary>
        /// Target length of one cycle in milliseconds, used by EndCycle.
        /// </summary>
        private const int MonitoringInterval = 1000;
        public const double PER_START_VALUE = 1.000000013351432E-10;
        public const double BER_START_VALUE = 1.000000013351432E-10;
        public const double perMaxValue = 9.999999974752427E-07;
        public const double berMaxValue = 9.99999993922529E-09;
        private Stopwatch _stopwatch = new Stopwatch();
        private bool _maxErrResetPending;
        private bool _retRateResetPending;
        public Chip Chip { get; }

        public DateTime EndTime { get; }

        public string Filename { get; }

        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        public int MaxErrSampleCount { get; set; }

        public Channels<double> MaxErrValueDbSum { get; set; } = new Channels<double>(0.0, 0.0, 0.0, 0.0);

        public double? TotalPer { get; set; }

        public double? TotalBer { get; set; }

        public ulong? ReceivedPacketsCount { get; set; } = new ulong?(0UL);

        public ulong? ErrorPacketsCount { get; set; } = new ulong?(0UL);

        public ulong? PreviousErrorPacketsCount { get; set; } = new ulong?(0UL);

        public ulong? BistRxBitsCount { get; set; } = new ulong?(0UL);

        public ulong? BistRxBitErrorCount { get; set; } = new ulong?(0UL);

        public ulong PerWindow { get; set; } = 10000000;

        public float PerAlpha { get; set; } = 0.8f;

        public float PerBeta { get; set; } = 0.2f;

        public ulong BerWindow { get; set; } = 10000000000;

        public float BerAlpha { get; set; } = 0.8f;

        public float BerBeta { get; set; } = 0.2f;

        public ulong? PreviousBISTRxBitErrorCount { get; set; } = new ulong?(0UL);

        /// <summary>
        /// One pending RX-counter reset flag per A-PHY port; only ids 0–3 are valid, and higher ids
        /// throw IndexOutOfRangeException.
        /// </summary>
        private bool[] _aphyRxPacketsResetPending = new bool[4];

        

        public DataMonitorSession(Chip chip, uint minutes, string filename)
        {
            Chip = chip;
            // The end time is fixed from the local clock when the session is created; for example,
            // 5 minutes means five minutes after construction.
            EndTime = DateTime.Now.AddMinutes(minutes);
            Filename = filename;
        }

        public void StartCycle()
        {
            // Throws OperationCanceledException once Cancellation is cancelled, so a cancelled
            // session stops at the start of the next cycle.
            Cancellation.Token.ThrowIfCancellationRequested();
            _stopwatch.Restart();
        }

        public void EndCycle()
        {
            // Sleeps for what is left of the interval: 350 ms elapsed gives a 650 ms sleep, and at
            // or past 1000 ms there is no sleep.
            int num = MonitoringInterval - (int)_stopwatch.ElapsedMilliseconds;
            if (num > 0)
                Thread.Sleep(num);
        }

        public void ApplySettings(DataMonitorSettings settings)
        {
            // A null settings object leaves every value unchanged.
            if (settings == null)
                return;
            BerAlpha = settings.BerAlpha;
            PerAlpha = settings.PerAlpha;
            BerBeta = settings.BerBeta;
            PerBeta = settings.PerBeta;
            BerWindow = settings.BerWindow;
            PerWindow = settings.PerWindow;
            // Counters are seeded from the settings, where RecievedPacketsCount maps to
            // ReceivedPacketsCount and CrcErrorPacketsCount to ErrorPacketsCount; the Previous
            // counts and TotalPer/TotalBer are not touched.
            BistRxBitErrorCount = new ulong?(settings.BistRxBitErrorCount);
            BistRxBitsCount = new ulong?(settings.BistRxBitsCount);
            ReceivedPacketsCount = new ulong?(settings.RecievedPacketsCount);
            ErrorPacketsCount = new ulong?(settings.CrcErrorPacketsCount);
        }

        public void PushResetMaxErr() => _maxErrResetPending = true;

        /// <summary>
        /// Returns true only on the first call after PushResetMaxErr; later calls return false
        /// until the next push.
        /// </summary>
        public bool PopMaxErrReset()
        {
            if (!_maxErrResetPending)
                return false;
            _maxErrResetPending = false;
            return true;
        }

        public void PushResetRetRate() => _retRateResetPending = true;

        public bool PopRetRateReset()
        {
            if (!_retRateResetPending)
                return false;
            _retRateResetPending = false;
            return true;
        }

        public void PushAPhyRxCountersReset(byte phyId) => _aphyRxPacketsResetPending[phyId] = true;

        public bool PopAPhyRxCountersReset(byte phyId)
        {
            if (!_aphyRxPacketsResetPending[phyId])
                return false;
            _aphyRxPacketsResetPending[phyId] = false;
            return true;
        }
    }
}
