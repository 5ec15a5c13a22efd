/*
 * BER sample kind with the base -12 to -1 range; its Calculate override binds the calculator call
 * to the overload that best matches BerDanSample.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class BerDanSample : BerSample
    {
        public BerDanSample(SampleCalculator calculator, DateTime timestamp, int? value) : base(calculator, timestamp, value)
        {
        }

        public override double Min { get => -12; }

        public override double Max { get => -1; }

        protected override void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
