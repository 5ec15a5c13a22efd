/*
 * Keeps a raw signed temperature reading and its timestamp, converts it to degrees on demand, and
 * has the calculator set its quality during construction.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class TemperatureSample : IDataMonitorSample
    {
        public SampleThresholds Thresholds { get; set; } = SampleThresholds.Empty;

        public TemperatureSample(SampleCalculator calculator, DateTime timestamp, short? temperature)
        {
            Timestamp = timestamp;
            Temperature = temperature;

            // Calculate is virtual and is called from this constructor, so a derived override runs
            // before the derived constructor body.
            Calculate(calculator);
        }

        public DateTime Timestamp { get; }

        public short? Temperature { get; }

        public virtual double TemperatureDegrees
        {
            get
            {
                if (!Temperature.HasValue)
                {
                    return double.NaN;
                }

                // Example: a raw value of 2047 gives 2047*237.81/4094 = 118.905, minus 79.91 is
                // about 38.995.
                return ((double)Temperature.Value) * 237.81D / 4094D - 79.91D; // [Tjunction in C] =  ([Sensor_Value in signed decimal] * 237.81) / 4094) – 79.91
            }
        }

        public SampleValueType SampleValueType
        {
            // A lower temperature is rated better when thresholds are applied.
            get { return SampleValueType.LessIsBetter; }
        }

        public SampleQuality Quality { get; set; }

        protected virtual void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
