/*
 * Va60xx target: reads all five counters without an instance argument and, unlike the other
 * targets, lets the lost-packet counter be reset as well as transmitted and received packets.
 */
using System.Collections.Generic;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Bist
{
    public class Va60xxBistAnalyzerTarget : BistAnalyzerTarget
    {
        public Va60xxBistAnalyzerTarget(Chip chip) : base(chip)
        {
        }

        /// <summary>
        /// Reset lambdas use the API passed to BistCounter.Reset, not this target's cached Api; the
        /// two reset-count counters have no reset action and ignore PushReset.
        /// </summary>
        protected override IEnumerable<BistCounter> InitCounters()
        {
            return new[]
            {
                new BistCounter("HDBT Transmitted Packets", api => api.ResetBistTxPackets(Chip)),
                new BistCounter("HDBT Received Packets", api => api.ResetBistRxPackets(Chip)),
                new BistCounter("HDBT Lost Packets", api => api.ResetRxLostPackets(Chip)),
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
            // throws; the leaf gets null as its second argument.
            Api.Set(Chip, new BistRxEnableLeaf(Config.IsEnabled, null));
        }

        public override BistAnalyzerSample GetSample()
        {
            return new BistAnalyzerSample
            {
                HDBTTransmittedPackets = Api.GetBistTxPackets(Chip),
                HDBTReceivedPackets = Api.GetBistRxPackets(Chip),
                HDBTLostPackets = Api.GetRxLostPackets(Chip),
                TXNumberOfResets = Api.GetTxResetCount(Chip),
                RXNumberOfResets = Api.GetRxResetCount(Chip),
            };
        }
    }
}
