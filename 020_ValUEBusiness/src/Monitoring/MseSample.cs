using System;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Mean square error per channel: the raw readings (Value) and their dB values (ValueDb),
    /// rated against Thresholds. Less is better.
    /// </summary>
    public class MseSample : IDataMonitorSample
    {
        protected MseSample(DateTime timestamp, Channels<int?> value, Channels<int?> window = null, ChipSide side = default)
        {
            Timestamp = timestamp;
            Value = value ?? new Channels<int?>();
            Window = window ?? new Channels<int?>();
            Side = side;
        }

        public DateTime Timestamp { get; }

        public Channels<int?> Value { get; }

        /// <summary>
        /// The window the readings were taken over; empty where the chip has none.
        /// </summary>
        public Channels<int?> Window { get; }

        public ChipSide Side { get; }

        public Channels<double> ValueDb { get; set; } = new Channels<double>(double.NaN);

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Pass);

        private SampleThresholds _thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            set => _thresholds = value ?? SampleThresholds.Empty;
        }

        public SampleValueType ValueType => SampleValueType.LessIsBetter;

        /// <summary>
        /// A reading relative to the full scale of the given bit width, in dB:
        /// 10 * log10(value / 2^bits). Zero gives negative infinity.
        /// </summary>
        public static double CalculateDb(uint value, int bits)
        {
            return 10 * Math.Log10(value / Math.Pow(2, bits));
        }
    }

    public class MseDanSample : MseSample
    {
        public MseDanSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, ChipSide side)
            : base(timestamp, value, side: side)
        {
            calculator.Calculate(this);
        }
    }

    public class MseVs3kSample : MseSample
    {
        public MseVs3kSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, Channels<int?> window)
            : base(timestamp, value, window)
        {
            calculator.Calculate(this);
        }
    }

    public class MseAutomotiveSample : MseSample
    {
        public MseAutomotiveSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, Channels<int?> window)
            : base(timestamp, value, window)
        {
            calculator.Calculate(this);
        }
    }

    public class MseVa70xxSample : MseSample
    {
        public MseVa70xxSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value)
            : base(timestamp, value)
        {
            calculator.Calculate(this);
        }
    }
}
