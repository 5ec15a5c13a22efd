/*
 * Vs6xxx target bound to one instance id: every read, reset and enable write passes that id, and
 * only transmitted and received packets can be reset.
 */
using System.Collections.Generic;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Bist
{
    public class Vs6320BistAnalyzerTarget : BistAnalyzerTarget
    {
        public byte InstanceId { get; }

        /// <summary>
        /// InitCounters runs in the base constructor before InstanceId is assigned, but the reset
        /// lambdas read InstanceId only when invoked, by which time it is set.
        /// </summary>
        public Vs6320BistAnalyzerTarget(Chip chip, byte instanceId) : base(chip) => InstanceId = instanceId;

        protected override IEnumerable<BistCounter> InitCounters()
        {
            return new[]
            {
                new BistCounter("HDBT Transmitted Packets", api => api.ResetBistTxPackets(Chip, InstanceId)),
                new BistCounter("HDBT Received Packets", api => api.ResetBistRxPackets(Chip, InstanceId)),
                new BistCounter("HDBT Lost Packets"),
                new BistCounter("TX Number of Resets"),
                new BistCounter("RX Number of Resets"),
            };
        }

        /// <summary>
        /// Reads the enable flag through the GetP builder for this instance on this chip, with
        /// false passed to Execute alongside the selector.
        /// </summary>
        public override void LoadConfig()
        {
            Config = new BistAnalyzerConfig
            {
                IsEnabled = Api.GetP<BistRxEnableLeaf>(InstanceId)
                    .On(Chip)
                    .Execute(x => x.IsEnabled, false)
            };
        }

        public override void ApplyConfig(BistAnalyzerConfig config)
        {
            Config = config;
            // Config is replaced before the write, so it keeps the requested state even if Set
            // throws.
            Api.Set(Chip, new BistRxEnableLeaf(Config.IsEnabled, InstanceId));
        }

        public override BistAnalyzerSample GetSample()
        {
            return new BistAnalyzerSample
            {
                HDBTTransmittedPackets = Api.GetBistTxPackets(Chip, InstanceId),
                HDBTReceivedPackets = Api.GetBistRxPackets(Chip, InstanceId),
                HDBTLostPackets = Api.GetRxLostPackets(Chip, InstanceId),
                TXNumberOfResets = Api.GetTxResetCount(Chip, InstanceId),
                RXNumberOfResets = Api.GetRxResetCount(Chip, InstanceId),
            };
        }
    }
}
