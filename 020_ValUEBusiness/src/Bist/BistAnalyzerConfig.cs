/*
 * Holds the single enable flag that targets read from and write to the self-test.
 */
namespace ValUE.Business.Bist
{
    public class BistAnalyzerConfig
    {
        public BistAnalyzerConfig()
        {
        }

        public BistAnalyzerConfig(bool enabled) => IsEnabled = enabled;

        public bool IsEnabled { get; set; }
    }
}
