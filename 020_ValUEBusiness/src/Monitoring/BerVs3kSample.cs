/*
 * BER sample variant with the base -12 to -1 range; its Calculate override binds the calculator
 * call to the overload that best matches BerVs3kSample.
 */
using System;

namespace ValUE.Business.Monitoring

{
    public class BerVs3kSample : BerSample
    {
        public BerVs3kSample(SampleCalculator calculator, DateTime timeStamp, int? value) : base(calculator, timeStamp, value)
        {
            calculator?.Calculate(this);
        }

        public override double Min => -12;

        public override double Max => -1;

        protected override void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
