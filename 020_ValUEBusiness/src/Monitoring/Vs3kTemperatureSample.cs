/*
 * Temperature sample that uses a divisor of 4096 instead of the base 4094 when converting raw
 * readings to degrees.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class Vs3kTemperatureSample : TemperatureSample
    {
        public Vs3kTemperatureSample(SampleCalculator calculator, DateTime timestamp, short? temperature) :
                base(calculator, timestamp, temperature)
        {
        }

        public override double TemperatureDegrees
        {
            get
            {
                if (!Temperature.HasValue)
                {
                    return double.NaN;
                }

                // Example: a raw value of 2048 gives 2048*237.81/4096 = 118.905, minus 79.91 is
                // about 38.995.
                return ((double)Temperature.Value) * 237.81D / 4096 - 79.91D; // [Tjunction in C] =  ([Sensor_Value in signed decimal] * 237.81) / 4096) – 79.91
            }
        }

        protected override void Calculate(SampleCalculator calculator)
        {
            // Inside this class `this` has the static type Vs3kTemperatureSample, so overload
            // resolution on SampleCalculator.Calculate sees the derived type.
            calculator.Calculate(this);
        }
    }
}
