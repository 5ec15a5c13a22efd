/*
 * Drives the receive side of a built-in self test on one chip port. It reads the port's receive
 * thresholds into a configuration, writes parameters back, enables reception and turns hardware
 * result registers into named counters. ReadDeviceConfig pulls raw threshold values through
 * BistApi, and GetConfig reduces each high/low pair to a base-10 order of magnitude. ApplyConfig
 * pushes the non-null parameters before a single configure call. ReadCounters fills the raw packet
 * and bit counters from one results read, and only then computes the PER and BER counters from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using Privito.Discovering.APhyApp;
using ValUE.Business.Monitoring;
using ValUE.Common.Logging;

namespace ValUE.Business
{    
    public class APhyBistRx : APhyBist
    {
        // Statistics
        private const String PER_GoodPackets = "Good Packets";
        /// <summary>
        /// These strings serve as the counter names given in InitCounters and as the labels that
        /// ReadCounters and the Calculate methods match on. Changing one changes both what is shown
        /// and which register fills that counter.
        /// </summary>
        private const String PER_BadCrcPackets = "Bad CRC Packets";
        private const String PER_MissingPackets = "Missing Packets";
        private const String PER = "PER";
        private const String BadBits = "Bad Bits";
        private const String BER_TotalBits = "Total Bits";
        private const String BER_ErrorBits = "Error Bits";
        private const String BER = "BER";
        private const String MinTimeJitter = "Min Time Jitter";
        private const String MaxTimeJitter = "Max Time Jitter";
        private const String SumofBistJitter = "Sum of BIST Jitter";
        private const String NumElementsInSumDeltaTS = "Num Elements In Sum Delta TS";
        private const String BistMissOrderCnt = "BIST Miss Order";
        private const String BistRxTimeCnt = "BIST Rx Time";

        public override BistType Type => BistType.RX;

        public APhyBistRx (ChipPort port) : base(port)
        {
        }

        protected override IEnumerable<APhyBistCounter> InitCounters()
        {
            // There are eight counters. Six take raw register values, while the PER and BER
            // entries use their own counter types and get values only from CalculatePER and
            // CalculateBER.
            return new List<APhyBistCounter>
            {
                new APhyBistCounter(Port, PER_GoodPackets),
                new APhyBistCounter(Port, PER_BadCrcPackets),
                new APhyBistCounter(Port, PER_MissingPackets),
                new APhyBistPerCounter(Port, PER),
                new APhyBistCounter(Port, BadBits),
                new APhyBistCounter(Port, BER_TotalBits),
                new APhyBistCounter(Port, BER_ErrorBits),
                new APhyBistBerCounter(Port, BER)

            };
        }

        /// <summary>
        /// Each threshold is held as a low and a high register. A maximum is produced only when
        /// both halves are present; otherwise it stays null and reaches the configuration as null.
        /// </summary>
        protected override APhyBistConfiguration GetConfig(APhyBistDeviceConfiguration devCfg)
        {            
            var berLowThreshold = devCfg[CyletraBistParamE.WPCB_BIST_RX_BER_PKT_L_THRESHOLD];
            var berHighThreshold = devCfg[CyletraBistParamE.WPCB_BIST_RX_BER_PKT_H_THRESHOLD];

            var perLowThreshold = devCfg[CyletraBistParamE.WPCB_BIST_RX_PER_PKT_L_THRESHOLD];
            var perHighThreshold = devCfg[CyletraBistParamE.WPCB_BIST_RX_PER_PKT_H_THRESHOLD];

            ulong? berMax = null;
            ulong? perMax = null;
            
            if (berLowThreshold != null && berHighThreshold != null)
            {
                var th = ByteConverter.ToUInt64(berHighThreshold.Value, berLowThreshold.Value);
                // The joined threshold becomes its whole number of decades. For example, Log10 of
                // 1000 is 3, and 1500 gives 3.176, which the cast truncates to 3.
                berMax = (ulong)Math.Log10(th);
            }

            if (perLowThreshold != null && perHighThreshold != null)
            {
                var th = ByteConverter.ToUInt64(perHighThreshold.Value, perLowThreshold.Value);
                perMax = (ulong)Math.Log10(th);
            }
            
            return new APhyBistRxConfiguration(perMax, berMax);
        }

        protected override APhyBistDeviceConfiguration ReadDeviceConfig()
        {
            return BistApi.LoadConfigRx();
        }

        protected override void ApplyConfig(APhyBistDeviceConfiguration config)
        {
            // Entries with a null value are skipped. When every entry is null, neither the
            // parameter writes nor the configure call reach the chip.
            if (config.Any(x => x.Value != null))
            {
                foreach (var kvp in config.Where(x => x.Value != null))
                {
                    APhyApi.BistChangeParamsRx(Port.Chip, (Byte)Port.Id, kvp.Key, kvp.Value.Value);
                }

                // Configure is issued once, after every parameter write for this port.
                APhyApi.BistConfigureRx(Port.Chip, (Byte)Port.Id);
            }
        }

        public override void Enable()
        {
            APhyApi.BistEnableRx(Port.Chip,(Byte) Port.Id);                 
        }

        public override void Stop()
        {
        }

        public override void ReadCounters()
        {            
            // One results read supplies every register used below, so all counters set in this
            // call come from the same read.
            CyletraBistRxCounters regs = APhyApi.BistRxReadResults(Port.Chip, (Byte) Port.Id).RxResults;           

            foreach (APhyBistCounter c in Counters)
            {
                // Counters are matched by name. A counter whose name has no case here, such as PER
                // or BER, is left unchanged by this loop.
                switch(c.Name)
                {
                    case PER_GoodPackets:
                        // Wide counts come from an H and L register pair, passed high half first
                        // to ByteConverter.ToUInt64.
                        c.Value = ByteConverter.ToUInt64(regs.PER_good_pkt_cnt_H, regs.PER_good_pkt_cnt_L);
                        break;
                    case PER_BadCrcPackets:
                        c.Value = ByteConverter.ToUInt64(regs.PER_bad_crc_pkt_cnt_H, regs.PER_bad_crc_pkt_cnt_L);
                        break;
                    case PER_MissingPackets:
                        c.Value = ByteConverter.ToUInt64(regs.PER_missing_pkt_cnt_H, regs.PER_missing_pkt_cnt_L);
                        break;
                    case BadBits:
                        c.Value = regs.bistBADbitCounter;
                        break;
                    case BER_TotalBits:
                        c.Value =  ByteConverter.ToUInt64(regs.BER_total_pkt_cnt_H, regs.BER_total_pkt_cnt_L);
                        break;
                    case BER_ErrorBits:
                        c.Value =  ByteConverter.ToUInt64(regs.BER_prbs_err_bit_cnt_H, regs.BER_prbs_err_bit_cnt_L);
                        break;
                    case MinTimeJitter:
                        c.Value = regs.MinTimeJitterReg;
                        break;
                    case MaxTimeJitter:
                        c.Value = regs.MaxTimeJitterReg;
                        break;
                    case SumofBistJitter:
                        c.Value = ByteConverter.ToUInt64(regs.SumOfBistJitterReg_H, regs.SumOfBistJitterReg_L);
                        break;
                    case NumElementsInSumDeltaTS:
                        c.Value = regs.NumElementsInSumDeltaTSReg;
                        break;
                    case BistMissOrderCnt:
                        c.Value = regs.bistMissOrderCntReg;
                        break;
                    case BistRxTimeCnt:
                        c.Value = ByteConverter.ToUInt64(regs.BistRxTimeCntReg_H, regs.BistRxTimeCntReg_L);          
                        break;                  
                }        
                
            }

            // These calls must come after the loop, because both calculations read the raw counter
            // values just stored.
            CalculatePER();
            CalculateBER();
        }

        protected override void ClearCounters()
        {
            APhyApi.BistRxClearCounters(Port.Chip, (Byte) Port.Id);
        }

        private void CalculatePER()
        {            
            // First throws if a named counter is absent, so InitCounters must create every name
            // used here.
            var perCnt = Counters.First(x => x.Name == PER);
            var goodPackets = Counters.First(x => x.Name == PER_GoodPackets);
            var badPackets = Counters.First(x => x.Name == PER_BadCrcPackets);
            var missingPackets = Counters.First(x => x.Name == PER_MissingPackets);

            // The arguments go in the order good, missing, bad, which differs from the order the
            // counters are declared.
            perCnt.Value = SampleCalculator.CalculateVa70xxPer(goodPackets.Value, missingPackets.Value, badPackets.Value);
        }

        private void CalculateBER()
        {
            var perCnt = Counters.First(x => x.Name == BER);
            var errorBits = Counters.First(x => x.Name == BER_ErrorBits);
            var totalBits = Counters.First(x => x.Name == BER_TotalBits);

            // Error bits are passed before total bits, and the result is written into the counter
            // named BER.
            perCnt.Value = SampleCalculator.CalculateVa70xxBer(errorBits.Value, totalBits.Value);
        }
    }
}
