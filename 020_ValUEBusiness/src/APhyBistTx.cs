/*
 * Drives the transmit side of the self test on one chip port. It loads the transmit parameters
 * together with the port's link gear, resolves the mode and rate into a configuration, and writes
 * non-null parameters back. It also starts and stops packet generation and reads a single
 * sent-packet counter. GetConfig records the resolved mode in BistMode, so that property reflects
 * the latest configuration it built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using Privito.Discovering.APhyApp;
using ValUE.Common.Logging;

namespace ValUE.Business
{    
    public class APhyBistTx : APhyBist
    {
        // Statistics
        private const String TxPacketCounter = "Tx Packets";

        public override BistType Type => BistType.TX;

        /// <summary>
        /// Set only by GetConfig; before the first call it holds the enum's default value.
        /// </summary>
        public BistModeEnum BistMode { get; private set; }

        public APhyBistTx (ChipPort port) : base(port)
        {
        }

        protected override IEnumerable<APhyBistCounter> InitCounters()
        {
            return new List<APhyBistCounter>
            {
                new APhyBistCounter(Port, TxPacketCounter)
            };
        }

        protected override APhyBistConfiguration GetConfig(APhyBistDeviceConfiguration devCfg)
        {          
            var payloadSizeMin = devCfg[CyletraBistParamE.BIST_TX_PAYLOAD_SIZE_MIN];
            var payloadSizeMax = devCfg[CyletraBistParamE.BIST_TX_PAYLOAD_SIZE_MAX];
            var patternType = devCfg[CyletraBistParamE.BIST_TX_PATTERN_TYPE];
            var type = devCfg[CyletraBistParamE.BIST_TX_MODE];
            
            // A missing mode register falls back to unit-data mode. This fallback picks the rate
            // source and is the mode passed to the configuration.
            BistMode = (BistModeEnum?)(Byte?)type ?? BistModeEnum.FORMAT_IEEE_802_3_UNITDATA_MODE;
            
            uint? txRate;
            // Extend mode takes its rate from the extend-mode rate key, and every other mode uses
            // the packet period in big ticks. Either one may be null.
            if (BistMode == BistModeEnum.FORMAT_IEEE_802_3_EXTEND_MODE)
            {
                txRate = devCfg[CyletraBistParamE.BIST_TX_RATE_FOR_EXTEND_MODE];
            }
            else
            {
                txRate = devCfg[CyletraBistParamE.BIST_TX_PACKET_PERIOD_IN_BIG_TICKS];
            }
            
            // The gear is null when devCfg is not a transmit configuration, or when the chip
            // returned no gear.
            APhyLinkGearModeEnum? linkGear = (devCfg as APhyBistDeviceTxConfiguration)?.Gear;
                       
            // A missing pattern type register reads as its default value, and the mode is the
            // resolved BistMode above.
            return new APhyBistTxConfiguration(null, payloadSizeMin, payloadSizeMax, txRate, ((Byte)patternType.GetValueOrDefault()).FromByte(), BistMode, linkGear);                     
        }

        protected override APhyBistDeviceConfiguration ReadDeviceConfig()
        {
            // The link gear is attached here so that GetConfig can pass it on with the rest of the
            // loaded values.
            APhyBistDeviceTxConfiguration config = BistApi.LoadConfigTx();
            config.Gear = ReadLinkGear();
            return config;
        }

        protected override void ApplyConfig(APhyBistDeviceConfiguration config)
        {
            // Null entries are skipped, and configure runs once, only if at least one value was
            // written.
            if (config.Any(x => x.Value != null))
            {
                foreach (var kvp in config.Where(x => x.Value != null))
                {
                    APhyApi.BistChangeParamsTx(Port.Chip, (Byte)Port.Id, kvp.Key, kvp.Value.Value);
                }

                APhyApi.BistConfigureTx(Port.Chip, (Byte)Port.Id);
            }
        }

        public override void Enable()
        {
            APhyApi.BistEnableTx(Port.Chip,(Byte) Port.Id);
            APhyApi.BistStartTx(Port.Chip,(Byte) Port.Id);
        }

        public override void Stop()
        {
            APhyApi.BistStopTx(Port.Chip,(Byte) Port.Id);
        }

        public override void ReadCounters()
        {            
            BistReadCountTx regs = APhyApi.BistTxReadCounters(Port.Chip, (Byte) Port.Id);

            // Index 0 is the only counter InitCounters creates, the transmitted-packet count.
            Counters.ElementAt(0).Value = regs.TxPacketCount;
        }

        protected override void ClearCounters()
        {
            APhyApi.BistTxClearCounters(Port.Chip, (Byte) Port.Id);
        }

        private APhyLinkGearModeEnum? ReadLinkGear()
        {
            APhyLinkGearModeEnum? res = APhyApi.GetLinkGear(Port.Chip, (Byte)Port.Id);
            return res;
        }
    }
}
