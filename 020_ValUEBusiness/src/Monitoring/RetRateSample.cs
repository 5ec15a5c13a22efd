/*
 * Base for single-value RetRate samples. The constructor maps the raw rate, and each subclass then
 * calls its own Calculate after base construction to pass itself to a SampleCalculator.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public abstract class RetRateSample : IDataMonitorSample
    {
        protected abstract void Calculate(SampleCalculator calculator);

        #region IDataMonitorSample Members

        public virtual double MaxRetRateNormalized => 1e8;

        public DateTime Timestamp { get; }

        public double RetRate { get; }

        private SampleThresholds thresholds = SampleThresholds.Empty;

        protected RetRateSample(DateTime timestamp, double? retRate)
        {
            Timestamp = timestamp;
            // Null becomes NaN and zero becomes MaxRetRateNormalized. The virtual call picks up a
            // subclass override, so a subclass with a 1e10 ceiling stores zero as 1e10.
            RetRate = retRate == null ? double.NaN : retRate == 0 ? MaxRetRateNormalized : retRate.Value;
            Thresholds = SampleThresholds.Empty;
        }

        public SampleThresholds Thresholds
        {
            get => double.IsNaN(RetRate) ? SampleThresholds.Empty : thresholds;
            set => thresholds = value;
        }

        public SampleValueType SampleValueType => SampleValueType.MoreIsBetter;

        #endregion

        public double RetRateNormalized {
            get
            {
                // NaN stays NaN, non-positive rates map to the ceiling and larger ones are capped,
                // e.g. 5e9 with the 1e8 ceiling gives 1e8.
                if (double.IsNaN(RetRate))
                {
                    return double.NaN;
                }
                else if (RetRate <= 0)
                {
                    return MaxRetRateNormalized;
                }
                return Math.Min(RetRate, MaxRetRateNormalized);
            }
        }

        public string NormalizedDataMonitorLogsValue { get; set; }

        public double RetRateApproximated { get; set; }

        public SampleQuality Quality { get; set; }

    }
}
