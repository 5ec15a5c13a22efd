/*
 * Holds per-channel packet counters (bad CRC, missing, total) for one timestamp, along with
 * channel-wise values, normalized values, log strings and qualities that are settable results. The
 * constructor validates the counters, resets thresholds to Empty and then calls the calculator, so
 * the calculator may overwrite any of them.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public class PerVa70xxSample : IDataMonitorSample
    {
        #region IDataMonitorSample Members

        public DateTime Timestamp { get; }

        public Channels<int?> Value { get; set; }

        public Channels<double> NormalizedValue { get; set; }

        public Channels<string> NormalizedDataMonitorLogsValue { get; set; }

        public Channels<ulong?> BadCrcPackets { get; set; }

        public Channels<ulong?> MissingPackets { get; set; }

        public Channels<ulong?> TotalPackets { get; set; }

        public SampleValueType ValueType => SampleValueType.LessIsBetter;

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Ideal);

        protected SampleThresholds _thresholds;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            // Null is mapped to Empty, so after construction the getter never returns null.
            set => _thresholds = value ?? SampleThresholds.Empty;
        }
        #endregion

        public PerVa70xxSample(SampleCalculator calculator, DateTime timestamp, Channels<ulong?> badCrcPackets, Channels<ulong?> missingPackets, Channels<ulong?> totalPackets)
        {
            Timestamp = timestamp;
            // Each counter set is required, and a null argument throws ArgumentNullException
            // before the calculator runs.
            BadCrcPackets = badCrcPackets ?? throw new ArgumentNullException(nameof(badCrcPackets));
            MissingPackets = missingPackets ?? throw new ArgumentNullException(nameof(MissingPackets));
            TotalPackets = totalPackets ?? throw new ArgumentNullException(nameof(TotalPackets));
            Thresholds = SampleThresholds.Empty;
            Calculate(calculator);
        }

        /// <summary>
        /// True when any of the three counter sets reports a null or NaN entry.
        /// </summary>
        public bool HasNullOrNanValue => TotalPackets.HasNullOrNanValue || BadCrcPackets.HasNullOrNanValue || MissingPackets.HasNullOrNanValue;

        protected void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
