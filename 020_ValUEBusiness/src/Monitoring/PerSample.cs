/*
 * Holds one monitoring sample with a timestamp, a value and optional received and error packet
 * counts. Each constructor hands the sample to a SampleCalculator as its last step, so the
 * calculator sees fields that are already set.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class PerSample : IDataMonitorSample
    {
        #region IDataMonitorSample Members

        public DateTime Timestamp { get; }

        public double Value { get; set; }

        public ulong? ReceivedPacketsCount { get; }

        public ulong? ErrorPacketsCount { get; }

        public SampleQuality Quality { get; set; }

        private SampleThresholds thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            // A NaN value has no usable thresholds, so Empty is reported whatever was stored.
            get => double.IsNaN(Value) ? SampleThresholds.Empty : thresholds;
            set => thresholds = value;
        }

        public SampleValueType SampleValueType => SampleValueType.LessIsBetter;

        #endregion

        public PerSample(SampleCalculator calculator, DateTime timestamp, double value)
        {
            Timestamp = timestamp;
            // Non-NaN inputs are stored negated, e.g. 3.5 becomes -3.5, while NaN passes through
            // unchanged.
            Value = double.IsNaN(value) ? value : -1.0 * value;
            Calculate(calculator);
        }

        public PerSample(SampleCalculator calculator, DateTime timestamp, ulong? recievedPacketCount, ulong? errorPacketCount)
        {
            Timestamp = timestamp;
            ReceivedPacketsCount = recievedPacketCount;
            ErrorPacketsCount = errorPacketCount;
            Calculate(calculator);
        }

        protected void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
