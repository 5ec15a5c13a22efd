/*
 * Base for the family targets: counters are built once in the constructor through InitCounters,
 * Config starts disabled, and the HIF API is created from the chip's active transport on first use
 * and reused after that.
 */
using System.Collections.Generic;
using Privito.Communication.Hif;

namespace ValUE.Business.Bist
{
    public abstract class BistAnalyzerTarget : IBistAnalyzerTarget
    {
        public Chip Chip { get; }

        public BistAnalyzerConfig Config { get; protected set; } = new BistAnalyzerConfig();
        public BistAnalyzerTarget(Chip chip)
        {
            Chip = chip;
            _counters = InitCounters();
        }

        protected abstract IEnumerable<BistCounter> InitCounters();

        private HifApi _api;
        private IEnumerable<BistCounter> _counters;

        public abstract void LoadConfig();
        public abstract void ApplyConfig(BistAnalyzerConfig config);
        public abstract BistAnalyzerSample GetSample();

        public HifApi Api => _api ?? (_api = new HifApi(Chip.ActiveTransport));

        public IEnumerable<BistCounter> Counters => _counters;
    }
}
