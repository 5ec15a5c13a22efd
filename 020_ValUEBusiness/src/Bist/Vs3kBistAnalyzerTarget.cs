/*
 * Vs3xxx target: packet counters are read with instance 0 and reset counts with no instance, and
 * only transmitted and received packets can be reset.
 */
using System.Collections.Generic;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Bist
{
    public class Vs3kBistAnalyzerTarget : BistAnalyzerTarget
    {
        public Vs3kBistAnalyzerTarget(Chip chip) : base(chip)
        {
        }

        protected override IEnumerable<BistCounter> InitCounters()
        {
            return new[]
            {
                new BistCounter("HDBT Transmitted Packets", api => api.ResetBistTxPackets(Chip)),
                new BistCounter("HDBT Received Packets", api => api.ResetBistRxPackets(Chip)),
                new BistCounter("HDBT Lost Packets"),
                new BistCounter("TX Number of Resets"),
                new BistCounter("RX Number of Resets"),
            };
        }

        /// <summary>
        /// Reads the enable leaf once and replaces Config with a new object holding its flag.
        /// </summary>
        public override void LoadConfig() => Config = new BistAnalyzerConfig { IsEnabled = Api.Get<BistRxEnableLeaf>(Chip).IsEnabled };

        public override void ApplyConfig(BistAnalyzerConfig config)
        {
            Config = config;
            // Config is replaced before the write, so it holds the requested state even if Set
            // throws; the leaf is written with instance 0.
            Api.Set(Chip, new BistRxEnableLeaf(Config.IsEnabled, 0));
        }

        public override BistAnalyzerSample GetSample()
        {
            return new BistAnalyzerSample
            {
                HDBTTransmittedPackets = Api.GetBistTxPackets(Chip, 0),
                HDBTReceivedPackets = Api.GetBistRxPackets(Chip, 0),
                HDBTLostPackets = Api.GetRxLostPackets(Chip, 0),
                TXNumberOfResets = Api.GetTxResetCount(Chip),
                RXNumberOfResets = Api.GetRxResetCount(Chip),
            };
        }
    }
}
