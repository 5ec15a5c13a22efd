/*
 * Holds accumulated total and good delivered counters per channel for one timestamp. The
 * constructor stores them, resets thresholds to Empty and passes the sample to the
 * SampleCalculator, leaving RetRate and the log strings as settable results.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public class Va70xxRetRateSample : IDataMonitorSample
    {
        public const double IdealRetRateValue = 1e10;

        public Channels<ulong?> AccumTotalDelevired { get; }

        public Channels<ulong?> AccumGoodDelivered { get; }

        public Channels<double> RetRate { get; set; }

        public SampleValueType ValueType => SampleValueType.MoreIsBetter;

        /// <summary>
        /// True when either counter set reports a null or NaN entry.
        /// </summary>
        public bool HasNullOrNaNValue => AccumTotalDelevired.HasNullOrNanValue || AccumGoodDelivered.HasNullOrNanValue;

        public Channels<SampleQuality> ValueQualities { get; set; } = new Channels<SampleQuality>(SampleQuality.Ideal);

        protected SampleThresholds _thresholds;

        public SampleThresholds Thresholds
        {
            get => _thresholds;
            // Null is replaced by Empty, matching the reset done in the constructor.
            set => _thresholds = value ?? SampleThresholds.Empty;
        }

        public Va70xxRetRateSample(SampleCalculator calculator, DateTime timestamp, Channels<ulong?> accumTotalDelevired, Channels<ulong?> accumGoodDelivered)
        {
            Timestamp = timestamp;
            AccumTotalDelevired = accumTotalDelevired;
            AccumGoodDelivered = accumGoodDelivered;
            Thresholds = SampleThresholds.Empty;
            Calculate(calculator);
        }

        public DateTime Timestamp { get; }

        public double IdealRetRate => IdealRetRateValue;

        public Channels<double> RetRateNormalized
        {
            get
            {
                // Builds a new four-channel result on each read: NaN stays NaN, positive rates are
                // kept uncapped, and zero or negative rates become IdealRetRate, e.g. {0, 3, NaN,
                // -1} gives {1e10, 3, NaN, 1e10}.
                var rates = new double[4];
                for (var i = 0; i < 4; i++)
                    rates[i] = double.IsNaN(RetRate[i]) ? double.NaN : RetRate[i] > 0 ? RetRate[i] : IdealRetRate;
                return new Channels<double>(rates);
            }
        }

        public Channels<string> NormalizedDataMonitorLogsValue { get; set; }

        protected void Calculate(SampleCalculator calculator)
        {
            calculator?.Calculate(this);
        }

    }

}
