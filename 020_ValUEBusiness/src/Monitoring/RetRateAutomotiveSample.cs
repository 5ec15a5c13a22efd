/*
 * A RetRate sample whose normalization ceiling is raised to 1e10, so a zero rate is stored as
 * 1e10. A null calculator skips calculation.
 */
namespace ValUE.Business.Monitoring
{
    public class RetRateAutomotiveSample : RetRateSample
    {
        public RetRateAutomotiveSample(SampleCalculator calculator, System.DateTime timestamp, double? retRate)
            : base(timestamp, retRate)
        {
            Calculate(calculator);
        }

        public override double MaxRetRateNormalized => 1e10;

        protected override void Calculate(SampleCalculator calculator)
        {
            calculator?.Calculate(this);
        }
    }
}
