/*
 * Holds one timestamped BER reading stored as the negated input, so 9 becomes -9 and a null input
 * becomes NaN, and runs the calculator from the constructor. Thresholds read as Empty while Value
 * is NaN, whatever was set.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class BerSample : IDataMonitorSample
    {
        public DateTime Timestamp { get; private set; }

        public double Value { get; set; }

        /// <summary>
        /// Min and Max give the -12 to -1 range, and derived samples can override them.
        /// </summary>
        public virtual double Min { get => -12; }

        public virtual double Max { get => -1; }

        private SampleThresholds thresholds = SampleThresholds.Empty;

        public SampleThresholds Thresholds
        {
            get => double.IsNaN(Value) ? SampleThresholds.Empty : thresholds;
            set => thresholds = value;
        }

        public SampleValueType SampleValueType => SampleValueType.LessIsBetter;

        public SampleQuality Quality { get; set; }

        public BerSample(SampleCalculator calculator, DateTime timeStamp, int? value)
        {
            Timestamp = timeStamp;
            Value = CalcBERValue(value);

            // Calculate is virtual and is called from this constructor, so a derived override runs
            // before the derived constructor body.
            Calculate(calculator);
        }

        protected virtual void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }

        private double CalcBERValue(int? argument)
        {
            return argument != null ? -1 * (int)argument : double.NaN;
        }

        private double? NormalizeValue(double? value)
        {
            if (value == null)
                return value;
            if (value > Max)
                return Max;
            if (value < Min)
                return Min;
            return value;
        }
    }
}
