/*
 * A RetRate sample that keeps the base ceiling of 1e8, so a zero rate becomes 1e8 and larger rates
 * normalize to 1e8. The calculator runs after base construction, or not at all when it is null.
 */
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// RetRate sample for DAN
    /// </summary>
    public class RetRateDanSample : RetRateSample
    {
        public double? Tmds { get; }

        public PamMode? Pam { get; }

        public RetRateDanSample(SampleCalculator calculator, System.DateTime timestamp, double? retRate)
            : base(timestamp, retRate)
        {
            Calculate(calculator);
        }

        protected override void Calculate(SampleCalculator calculator)
        {
            calculator?.Calculate(this);
        }
    }
}
