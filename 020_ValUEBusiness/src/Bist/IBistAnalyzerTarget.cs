/*
 * Contract for a BIST analyzer target: it exposes its configuration and counters, loads or applies
 * a configuration, and returns samples.
 */
using System.Collections.Generic;

namespace ValUE.Business.Bist
{
    public interface IBistAnalyzerTarget
    {
        BistAnalyzerConfig Config { get; }
        IEnumerable<BistCounter> Counters { get; }

        void LoadConfig();
        void ApplyConfig(BistAnalyzerConfig config);
        BistAnalyzerSample GetSample();
    }
}
