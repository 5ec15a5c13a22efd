/*
 * Defines the per-poll samples that monitoring targets build from raw readings: maximum error,
 * MAE, A-PHY BER and the 5V and hot-plug states. The rated samples take a SampleCalculator and
 * call its Calculate last in their constructor, after their own values are set. The HPD samples
 * only hold readings. Null channel inputs are replaced with new Channels objects, and a null
 * assigned to Thresholds stores SampleThresholds.Empty.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Maximum error per channel. ValueDb holds each reading relative to the full scale (2^15)
    /// divided by the given divider; ValueDbAvg is the running average kept by the session.
    /// Less is better.
    /// </summary>
    public class MaxErrSample : IDataMonitorSample
    {
        /// <summary>
        /// 2^15 = 32768, held as a double so the divisions below are floating point.
        /// </summary>
        public const double FullScale = 1 << 15;

        /// <summary>
        /// Protected: only the subclasses below build it, each choosing the divider and whether a
        /// side is given.
        /// </summary>
        protected MaxErrSample(DateTime timestamp, Channels<int?> value, double divider, ChipSide side = default)
        {
            Timestamp = timestamp;
            Value = value ?? new Channels<int?>();
            Side = side;
            // A channel with no reading, or a zero divider, becomes NaN, so nothing is divided by
            // zero. E.g. a reading of 16384 with divider 2 gives 16384 / 32768 / 2 = 0.25.
            ValueDb = Value.Convert(x => x.HasValue && divider != 0 ? x.Value / FullScale / divider : double.NaN);
        }

        public DateTime Timestamp { get; }

        public Channels<int?> Value { get; }

        public ChipSide Side { get; }

        public Channels<double> ValueDb { get; set; }

        /// <summary>
        /// NaN on every channel until something assigns the average.
        /// </summary>
        public Channels<double> ValueDbAvg { get; set; } = new Channels<double>(double.NaN);

        /// <summary>
        /// Each channel starts rated Pass.
        /// </summary>
        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Pass);

        private SampleThresholds _thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            set => _thresholds = value ?? SampleThresholds.Empty;
        }

        public SampleValueType SampleValueType => SampleValueType.LessIsBetter;

        /// <summary>
        /// Looks at both the raw readings and the converted values.
        /// </summary>
        public bool HasNullOrNanValue => Value.HasNullOrNanValue || ValueDb.HasNullOrNanValue;
    }

    public class MaxErrDanSample : MaxErrSample
    {
        /// <summary>
        /// The int divider widens to double in the base, where a divider of 0 yields NaN on every
        /// channel.
        /// </summary>
        public MaxErrDanSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, int divider)
            : base(timestamp, value, divider)
        {
            calculator.Calculate(this);
        }
    }

    public class MaxErrVs3kSample : MaxErrSample
    {
        public MaxErrVs3kSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, uint divider)
            : base(timestamp, value, divider)
        {
            calculator.Calculate(this);
        }
    }

    public class MaxErrAyalonSample : MaxErrSample
    {
        /// <summary>
        /// The only max error sample that passes a side; the others keep the default ChipSide.
        /// </summary>
        public MaxErrAyalonSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, ChipSide side, int divider)
            : base(timestamp, value, divider, side)
        {
            calculator.Calculate(this);
        }
    }

    public class MaxErrAutomotiveSample : MaxErrSample
    {
        /// <summary>
        /// The divider is fixed at 1, so ValueDb is the reading over 32768 alone, e.g. 8192 gives
        /// 0.25. Type is set before Calculate runs.
        /// </summary>
        public MaxErrAutomotiveSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, ChipType type)
            : base(timestamp, value, 1)
        {
            Type = type;
            calculator.Calculate(this);
        }

        public ChipType Type { get; }
    }

    /// <summary>
    /// MAE out (Tx) or FMSE error (Rx) per channel; ValueDb uses the side's bit width like MSE.
    /// Less is better.
    /// </summary>
    public class MaeSample : IDataMonitorSample
    {
        /// <summary>
        /// Each channel is converted with SampleCalculator.CalculateDb for the given side before
        /// Calculate runs.
        /// </summary>
        public MaeSample(SampleCalculator calculator, DateTime timestamp, Channels<int?> value, ChipSide side)
        {
            Timestamp = timestamp;
            Value = value ?? new Channels<int?>();
            Side = side;
            ValueDb = Value.Convert(x => SampleCalculator.CalculateDb(side, x));
            calculator.Calculate(this);
        }

        public DateTime Timestamp { get; }

        public Channels<int?> Value { get; }

        public ChipSide Side { get; }

        public Channels<double> ValueDb { get; set; }

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Pass);

        private SampleThresholds _thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            set => _thresholds = value ?? SampleThresholds.Empty;
        }

        public SampleValueType SampleValueType => SampleValueType.LessIsBetter;
    }

    /// <summary>
    /// HDMI 5V and hot-plug state.
    /// </summary>
    public class HpdSample : IDataMonitorSample
    {
        public HpdSample(DateTime timestamp, int? hdmiVoltage, int? hdmiHpd)
        {
            Timestamp = timestamp;
            HdmiVoltage = hdmiVoltage;
            HdmiHpd = hdmiHpd;
        }

        public DateTime Timestamp { get; }

        public int? HdmiVoltage { get; }

        public int? HdmiHpd { get; }
    }

    /// <summary>
    /// Adds the HDBaseT 5V and hot-plug state.
    /// </summary>
    public class HpdAyalonSample : HpdSample
    {
        public HpdAyalonSample(DateTime timestamp, int? hdmiVoltage, int? hdmiHpd, int? hdbtVoltage, int? hdbtHpd, ChipSide side)
            : base(timestamp, hdmiVoltage, hdmiHpd)
        {
            HdbtVoltage = hdbtVoltage;
            HdbtHpd = hdbtHpd;
            Side = side;
        }

        public int? HdbtVoltage { get; }

        public int? HdbtHpd { get; }

        public ChipSide Side { get; }
    }

    /// <summary>
    /// HDMI in and out 5V, hot-plug and RX sense state.
    /// </summary>
    public class HpdVs3kSample : IDataMonitorSample
    {
        public HpdVs3kSample(DateTime timestamp, byte? hdmiInVoltage, byte? hdmiInHpd, byte? hdmiInRxSense, byte? hdmiOutVoltage, byte? hdmiOutHpd, byte? hdmiOutRxSense)
        {
            Timestamp = timestamp;
            HdmiInVoltage = hdmiInVoltage;
            HdmiInHpd = hdmiInHpd;
            HdmiInRxSense = hdmiInRxSense;
            HdmiOutVoltage = hdmiOutVoltage;
            HdmiOutHpd = hdmiOutHpd;
            HdmiOutRxSense = hdmiOutRxSense;
        }

        public DateTime Timestamp { get; }

        public byte? HdmiInVoltage { get; }

        public byte? HdmiInHpd { get; }

        public byte? HdmiInRxSense { get; }

        public byte? HdmiOutVoltage { get; }

        public byte? HdmiOutHpd { get; }

        public byte? HdmiOutRxSense { get; }
    }

    /// <summary>
    /// A-PHY BER per port from the BIST error and total bit counters; the calculator fills the
    /// normalized values. Less is better.
    /// </summary>
    public class BerVa70xxSample : IDataMonitorSample
    {
        public BerVa70xxSample(SampleCalculator calculator, DateTime timestamp, Channels<ulong?> errBitCounters, Channels<ulong?> totalBitCounters)
        {
            Timestamp = timestamp;
            // Counters become nullable doubles, with null channels staying null, before Calculate
            // runs.
            ErrBitCounters = (errBitCounters ?? new Channels<ulong?>()).Convert(x => (double?)x);
            TotalBitCounters = (totalBitCounters ?? new Channels<ulong?>()).Convert(x => (double?)x);
            calculator.Calculate(this);
        }

        public DateTime Timestamp { get; }

        public Channels<double?> ErrBitCounters { get; }

        public Channels<double?> TotalBitCounters { get; }

        /// <summary>
        /// NormalizedValue and NormalizedDataMonitorLogsValue have no initializer, so they stay
        /// null unless the calculator call sets them.
        /// </summary>
        public Channels<double> NormalizedValue { get; set; }

        public Channels<string> NormalizedDataMonitorLogsValue { get; set; }

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Pass);

        private SampleThresholds _thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            set => _thresholds = value ?? SampleThresholds.Empty;
        }

        public SampleValueType ValueType => SampleValueType.LessIsBetter;
    }
}
