/*
 * One value band from From to To and its quality; by default it covers all values as Pass.
 */
namespace ValUE.Business.Monitoring
{
    public class SampleQualityRange
    {
        public double From { get; set; } = double.NegativeInfinity;

        public double To { get; set; } = double.PositiveInfinity;

        public SampleQuality Quality { get; set; } = SampleQuality.Pass;
    }
}
