/*
 * Per-channel link quality levels for one chip, with timestamp and quality. The calculator runs
 * once in the constructor after the chip and values are stored. Thresholds are hidden whenever the
 * sample has a gap.
 */
namespace ValUE.Business.Monitoring
{
    using System;
    using Privito.Abstractions;
    using Privito.Communication.APhy;

    public class Va70xxLinkQualityLevelSample : IDataMonitorSample
    {
        private Chip _chip;
        protected SampleThresholds _thresholds;

        public Va70xxLinkQualityLevelSample(SampleCalculator calculator, DateTime timestamp, Channels<LinkQualityLevelEnum?> value)
        {
            _chip = calculator.Chip;
            Timestamp = timestamp;
            // A null channel set is rejected, so HasGapValue can index Value without a null check.
            Value = value ?? throw new ArgumentNullException(nameof(value));
            
            // This call comes last because HasGapValue needs both _chip and Value to be set.
            calculator.Calculate(this);
        }

        public DateTime Timestamp { get; }

        public Channels<LinkQualityLevelEnum?> Value { get; }

        public Channels<double> NormalizedValue { get; set; }

        public SampleThresholds Thresholds
        {
            get
            {
                // When the sample has a gap the stored thresholds are not returned; callers get
                // Empty instead.
                if (HasGapValue)
                {
                    return SampleThresholds.Empty;
                }

                return _thresholds;
            }

            set
            {
                // Assigning null stores Empty.
                _thresholds = value ?? SampleThresholds.Empty;
            }
        }

        public SampleValueType ValueType { get { return SampleValueType.MoreIsBetter; } }

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Ideal);

        public bool HasGapValue
        {
            get
            {
                // For an Fpga chip a null or NaN value in any channel counts as a gap; for other
                // families only channel 0 is checked.
                if (_chip.Family == ChipFamily.Fpga)
                {
                    return Value.HasNullOrNanValue;
                }
                else
                {
                    return (Value[0] == null);
                }
            }
        }
    }
}
