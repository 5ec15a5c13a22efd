/*
 * Reads and controls A-PHY monitoring data on one chip through an APhyAppApi built over the chip's
 * active transport. Per-port operations map a port id of 0–3 to ACMD register addresses spaced
 * 0x800 apart through the two resolver methods, and any other id throws. ApplyNonStickyBits reads
 * the port's non-sticky register, sets the requested bits and writes it back, writes the port's
 * update-id register, then polls until each requested bit reads back as 0 or throws after three
 * tries. Counter reads fetch six registers from the port's base address, and ResetAPhyRxCounters
 * zeroes the same six.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Regs;
using Privito.Regs;
using Privito.Common.Bytes;

namespace ValUE.Business.Monitoring
{
    public partial class APhyDataMonitorProvider : DataMonitorProvider
    {
        public Chip Chip { get; }

        public APhyAppApi Api { get; }

        /// <summary>
        /// Api is created once from the chip's transport at construction and reused by later calls.
        /// </summary>
        public APhyDataMonitorProvider(Chip chip)
        {
            Chip = chip;
            Api = new APhyAppApi(chip.ActiveTransport);
        }

        public void ApplyNonStickyBits(byte portId, params AcmdNonStickyReg.Bits[] bits)
        {
            // An empty bit list returns before any register access.
            if (bits.Length == 0) return;

            var nonStickyReg = RegDefs.CreateReg<AcmdNonStickyReg>(Chip, portId);
            // Loading the current value first keeps the bits that were not requested as they are
            // when the register is written back.
            nonStickyReg.Value = Api.ReadAcmdReg(Chip.Address, (ushort)nonStickyReg.Address16);
            if (bits.Contains(AcmdNonStickyReg.Bits.ResetBadLink))
                nonStickyReg.ResetBadLink = 1;
            if (bits.Contains(AcmdNonStickyReg.Bits.LatchNormalPerCounters))
                nonStickyReg.LatchNormalPerCounters = 1;
            if (bits.Contains(AcmdNonStickyReg.Bits.DspStatMonLatch))
                nonStickyReg.DspStatMonLatch = 1;
            Api.WriteAcmdReg(Chip.Address, (ushort)nonStickyReg.Address16, nonStickyReg.Value);
            // Zero goes to the port's update-id register after the write; ports outside 0–3 throw
            // here, after the non-sticky register has already been written.
            Api.WriteAcmdReg(Chip.Address, ResolveAcmdUpdateIdAddress(portId), 0);

            // A bit counts as confirmed once it reads back as 0, and confirmations persist across
            // retries, so a bit seen cleared on an early poll stays confirmed.
            HashSet<AcmdNonStickyReg.Bits> confirmedBits = new HashSet<AcmdNonStickyReg.Bits>();
            // Three polls with a 10 ms sleep after each unfinished one, so about 30 ms of waiting
            // before the exception.
            for (int retry = 0; retry < 3; retry++)
            {
                nonStickyReg.Value = Api.ReadAcmdReg(Chip.Address, (ushort)nonStickyReg.Address16);
                if (bits.Contains(AcmdNonStickyReg.Bits.ResetBadLink) && nonStickyReg.ResetBadLink == 0)
                    confirmedBits.Add(AcmdNonStickyReg.Bits.ResetBadLink);
                if (bits.Contains(AcmdNonStickyReg.Bits.LatchNormalPerCounters) && nonStickyReg.LatchNormalPerCounters == 0)
                    confirmedBits.Add(AcmdNonStickyReg.Bits.LatchNormalPerCounters);
                if (bits.Contains(AcmdNonStickyReg.Bits.DspStatMonLatch) && nonStickyReg.DspStatMonLatch == 0)
                    confirmedBits.Add(AcmdNonStickyReg.Bits.DspStatMonLatch);
                
                if (bits.Length == confirmedBits.Count)
                    return;

                Thread.Sleep(10);
            }

            // The message lists confirmed and unconfirmed bits in enum order, with "none" when no
            // bit cleared.
            string confirmed = confirmedBits.Any() ? string.Join(", ", confirmedBits.OrderBy(x => x)) : "none";
            var unconfirmed = bits.Except(confirmedBits);

            throw new InvalidOperationException($"Failed to confirm nonsticky bits. Confirmed bits: {confirmed}. Unconfirmed bits: {string.Join(", ", unconfirmed.OrderBy(x => x))}.");
        }

        public Channels<int?> GetMse()
        {
            var addresses = GetAddresses();
            var values = Api.ReadRegs(Chip.Address, addresses);
            // Always four channels: a channel gets the low 16 bits of the matching register value,
            // or null when fewer values came back; for example, Va6200 reads one address, so if
            // one value returns, channel 0 is set and channels 1–3 are null.
            return new Channels<int?>(Enumerable.Range(0, 4).Select(i => ConvertMseValues(values, i)).ToArray());

            int? ConvertMseValues(Reg[] values, int i)
            {
                if (values.Length <= i)
                    return null;
                return (int?)(values[i].Value & 0xffff);
            }

            uint[] GetAddresses()
            {
                // Va6220 reads four addresses spaced 0x800 apart and Va6200 only the first; any
                // other family throws.
                switch (Chip.Family)
                {
                    case ChipFamily.Va6200:
                        return new uint[] {
                            0x900591B0,
                        };
                    case ChipFamily.Va6220:
                        return new uint[] {
                            0x900591B0,
                            0x900599B0,
                            0x9005A1B0,
                            0x9005A9B0,
                        };
                    default: throw new Exception($"Could not resolve MSE reg addresses for family {Chip.Family}.");
                }
            }
        }

        public CyletraBistRxCounters GetBistCounters(ushort portId)
        {
            // portId is narrowed to a byte, and only the RX part of the BIST results is returned.
            var bistResult = Api.BistRxReadResults(Chip, (byte)portId);
            return bistResult.RxResults;
        }

        public (ulong ReceivedCount, ulong BadCrcCount, ulong MacDropCount) GetAPhyRxCounters(ushort portId)
        {
            // Port 0 starts at 0x9138 and port 1 at 0x9938, and so on; ports above 3 throw.
            var address = ResolveRxCountersAddress((byte)portId);

            //read all 6 registers at a time
            var rxRepsonse = Api.ReadAcmdRegs(Chip.Address, address, 0x6);

            // Each counter is built from a register pair with the odd index passed first: 1/0 for
            // received, 3/2 for bad CRC and 5/4 for MAC drops.
            var receivedCounters = ByteConverter.ToUInt64(rxRepsonse[1], rxRepsonse[0]);
            var badCrcCounters = ByteConverter.ToUInt64(rxRepsonse[3], rxRepsonse[2]);
            var macDropCounters = ByteConverter.ToUInt64(rxRepsonse[5], rxRepsonse[4]);

            return (receivedCounters, badCrcCounters, macDropCounters);
        }

        public ulong GetAPhyTxCounters()
        {
            // Fixed address with no port parameter, so the same register is read whichever port is
            // being monitored.
            var address = 0x90003054;

            var txCounters = Api.ReadReg(Chip.Address, address);

            return txCounters;
        }

        public void ResetAPhyRxCounters(ushort portId)
        {
            ResetCounters((byte)portId);
        }

        public APhyLinkGearModeEnum GetLinkGear(byte portId)
        {
            return Api.GetLinkGear(Chip, portId);
        }

        public Va70xxProfile GetLinkProfile(byte portId, APhyLinkGearModeEnum gear)
        {
            return Api.GetLinkProfile(Chip, portId, gear);
        }

        public Va70xxLinkStatus GetLinkStatus(APhyPortEnum portId)
        {
            return Api.GetLinkStatus(Chip.Address, portId);
        }

        public LinkQualityLevelEnum GetLinkQuality(APhyPortEnum portId)
        {
            return Api.GetLinkQuality(Chip.Address, portId);
        }

        public LinkQualityLevelEnum GetLinkQualityLowest(APhyPortEnum portId)
        {
            return Api.GetLinkQualityLowest(Chip.Address, portId);
        }

        /// <summary>
        /// Clears the six RX counter registers of the port.
        /// </summary>
        private void ResetCounters(byte portId)
        {
            var address = ResolveRxCountersAddress(portId);
            // Registers are 4 bytes apart, so port 0 clears 0x9138 through 0x914C, the six that
            // GetAPhyRxCounters reads.
            for (ushort i = 0; i < 6; i++)
                Api.WriteAcmdReg(Chip.Address, (ushort)(address + 4 * i), 0);
        }

        /// <summary>
        /// Maps a port id to its update-id register address, using the same 0x800 step as the RX
        /// counter base addresses.
        /// </summary>
        private ushort ResolveAcmdUpdateIdAddress(byte id)
        {
            return id switch
            {
                0 => 0x9104,
                1 => 0x9904,
                2 => 0xA104,
                3 => 0xA904,
                _ => throw new InvalidOperationException("Failed to Resolve Address to Latch Counters")
            };
        }

        private ushort ResolveRxCountersAddress(byte id)
        {
            return id switch
            {
                0 => 0x9138,
                1 => 0x9938,
                2 => 0xA138,
                3 => 0xA938,
                _ => throw new InvalidOperationException("Failed to Resolve Address to Get A-PHY Rx Counters")
            };
        }
    }
}
