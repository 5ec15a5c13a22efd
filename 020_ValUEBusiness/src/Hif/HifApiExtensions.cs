/*
 * Extension methods on HifApi that read and write chip leaves for BIST counters and settings,
 * EDID, LVDS, operation mode, cable length, PAM, SFP and USB data. Most methods request or build
 * one leaf type and return or write one of its properties. Many take an optional instance: a
 * non-null value uses the parameterized GetP read, and null uses the plain Get read of the default
 * leaf. Several reads pick a different leaf, chip or default value from the target's family and
 * firmware version. Some reads and writes first set an RnD permission leaf on the same chip.
 */
using System;
using System.Linq;
using System.Text;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Leaves;
using ValUE.Business.Bist;
using ValUE.Common.Logging;

// NOTE!!!
// extensions in this file require a reference to the ValUE.Business assembly
// extensions that don't can be put in the Privito.Communication project

namespace ValUE.Business.Hif
{
    public static class HifApiExtensions
    {
        #region BIST

        /// <summary>
        /// A non-null instance selects the per-instance read (GetP), while null reads the default
        /// leaf; the getters below repeat this branch.
        /// </summary>
        public static uint GetBistTxPackets(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistTxPacketCountLeaf>(target, (byte)instance).Count;
            }
            else
            {
                return api.Get<BistTxPacketCountLeaf>(target).Count;
            }
        }

        /// <summary>
        /// Same instance branching as the Tx counter, but the count comes from the leaf's
        /// PacketsCount property.
        /// </summary>
        public static uint GetBistRxPackets(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistRxPacketCountLeaf>(target, (byte)instance).PacketsCount;
            }
            else
            {
                return api.Get<BistRxPacketCountLeaf>(target).PacketsCount;
            }
        }

        /// <summary>
        /// Reads the lost-packet counter, which ResetRxLostPackets clears to zero.
        /// </summary>
        public static uint GetRxLostPackets(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<RxLostPacketCounterLeaf>(target, (byte)instance).Count;
            }
            else
            {
                return api.Get<RxLostPacketCounterLeaf>(target).Count;
            }
        }

        public static uint GetTxResetCount(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistTxNumberOfResetLeaf>(target, (byte)instance).Count;
            }
            else
            {
                return api.Get<BistTxNumberOfResetLeaf>(target).Count;
            }
        }

        public static uint GetRxResetCount(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistRxNumberOfResetLeaf>(target, (byte)instance).Count;
            }
            else
            {
                return api.Get<BistRxNumberOfResetLeaf>(target).Count;
            }
        }

        /// <summary>
        /// Writes a reset-count leaf holding 0, passing the instance through unchanged, null
        /// included; nothing is read first.
        /// </summary>
        public static void ResetBistTxPackets(this HifApi api, IChip target, byte? instance = null)
        {
            api.Set(target, new BistTxNumberOfResetLeaf(0, instance));
        }

        public static void ResetBistRxPackets(this HifApi api, IChip target, byte? instance = null)
        {
            api.Set(target, new BistRxNumberOfResetLeaf(0, instance));
        }

        /// <summary>
        /// Takes no instance, so it writes 0 only to the default lost-packet counter.
        /// </summary>
        public static void ResetRxLostPackets(this HifApi api, IChip target)
        {
            api.Set(target, new RxLostPacketCounterLeaf(0u));
        }

        /// <summary>
        /// Reports the enable state of the Tx leaf, which SetBistEnabled writes.
        /// </summary>
        public static bool GetBistEnabled(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistTxEnableLeaf>(target, (byte)instance).IsEnabled;
            }
            else
            {
                return api.Get<BistTxEnableLeaf>(target).IsEnabled;
            }
        }

        /// <summary>
        /// Va60xx and VA4x chips get an RnD permission write before the token-type read; other
        /// families read directly.
        /// </summary>
        public static PamMode GetBistPam(this HifApi api, IChip target, byte? instance = null)
        {
            if (target.Family.IsVa60xx() || target.Family == ChipFamily.VA4x)
            {
                api.Set<RnDPermissionLeaf>().On(target).Execute();
            }

            if (instance != null)
            {
                return api.GetP<BistTxTokenTypeLeaf>(target, (byte)instance).Pam;
            }
            else
            {
                return api.Get<BistTxTokenTypeLeaf>(target).Pam;
            }
        }

        /// <summary>
        /// Takes no instance, so it always reads the default mode leaf.
        /// </summary>
        public static uint GetBistNumberOfPackets(this HifApi api, IChip target)
        {
            return api.Get<BistTxModeLeaf>(target).NumberOfMode;
        }

        /// <summary>
        /// Reads the sent-packet counter of the single-mode Tx leaf on the default instance.
        /// </summary>
        public static uint GetBistNumberOfSentPackets(this HifApi api, IChip target)
        {
            return api.Get<BistTxSingleModeSentPacketCounterLeaf>(target).NumberOfPackets;
        }

        /// <summary>
        /// Returns only the minimum length; SetBistPacketLength writes the same value as both
        /// minimum and maximum.
        /// </summary>
        public static byte GetBistPacketLength(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistTxMinMaxPacketLengthLeaf>(target, (byte)instance).MinPacketLength;
            }
            else
            {
                return api.Get<BistTxMinMaxPacketLengthLeaf>(target).MinPacketLength;
            }
        }

        public static ushort GetBistPacketDelay(this HifApi api, IChip target, byte? instance = null)
        {
            if (instance != null)
            {
                return api.GetP<BistTxMinMaxPacketDelayLeaf>(target, (byte)instance).MinPacketDelay;
            }
            else
            {
                return api.Get<BistTxMinMaxPacketDelayLeaf>(target).MinPacketDelay;
            }
        }

        /// <summary>
        /// When the firmware lacks the ClockFrequency leaf, the family default from BistCalculator
        /// is returned and the chip is not accessed.
        /// </summary>
        public static ClockFrequency GetClockFrequency(this HifApi api, IChip target)
        {
            if (!LeafAddressExtensions.Supports(target.Firmware, LeafAddresses.ClockFrequency))
            {
                return BistCalculator.GetDefaultClockFrequency(target.Family);
            }

            return api.Get<ClockFrequencyLeaf>(target).Frequency;
        }

        public static SymbolRate GetSymbolRate(this HifApi api, IChip target)
        {
            // VA41xx below FW_2_50_31, and every VA225, use the family default; all other chips
            // read the port routing leaf with parameter 0.
            if ((target.Family == ChipFamily.VA41xx && target.Firmware.Version < FirmwareVersion.FW_2_50_31) //
                || target.Family == ChipFamily.VA225)
            {
                return BistCalculator.GetDefaultSymbolRate(target.Family);
            }
            else
            {
                return api.GetP<PortRoutingLeaf>(target, 0).SymbolRate;
            }
        }

        public static void SetBistEnabled(this HifApi api, IChip target, bool enable, byte? instance = null)
        {
            // The enable flag and instance are placed on the leaf through its Init callback before
            // the write executes.
            api.Set<BistTxEnableLeaf>(x => x.Init(enable, instance)).On(target).Execute();
        }

        public static void SetBistPam(this HifApi api, IChip target, PamMode mode, byte? instance = null)
        {
            // Only Va60xx gets the permission write here, whereas GetBistPam also covers VA4x.
            if (target.Family.IsVa60xx())
            {
                api.Set<RnDPermissionLeaf>().On(target).Execute();
            }

            api.Set<BistTxTokenTypeLeaf>(x => x.Init(mode, instance)).On(target).Execute();
        }

        /// <summary>
        /// A null instance is passed to the leaf as is, leaving the choice of target instance to
        /// the leaf.
        /// </summary>
        public static void SetBistNumberOfPackets(this HifApi api, IChip target, uint number, byte? instance = null)
        {
            var leaf = new BistTxModeLeaf(number, instance);
            api.Set(target, leaf);
        }

        public static void SetBistPacketLength(this HifApi api, IChip target, byte length, byte? instance = null)
        {
            // The length is sent as both minimum and maximum, so packets have a fixed size: 64
            // gives min 64 and max 64.
            var leaf = new BistTxMinMaxPacketLengthLeaf(length, length, instance);
            api.Set(target, leaf);
        }

        public static void SetBistPacketDelay(this HifApi api, IChip target, ushort delay, byte? instance = null)
        {
            // The delay is sent as both minimum and maximum, giving a fixed delay: 100 gives min
            // 100 and max 100.
            var leaf = new BistTxMinMaxPacketDelayLeaf(delay, delay, instance);
            api.Set(target, leaf);
        }

        #endregion

        #region EDID

        /// <summary>
        /// Any exception from the read is logged and swallowed, so callers get null instead of an
        /// error and must check for it.
        /// </summary>
        public static Edid GetDanDefaultEdid(this HifApi api, IChip target)
        {
            DanDefaultEdidLeaf leaf = null;
            try
            {
                leaf = api.Get<DanDefaultEdidLeaf>(target);
            }
            catch (Exception e)
            {
                Logs.Default.Error($"Failed to get Default Edid.", e);
            }

            return leaf?.Edid;
        }

        /// <summary>
        /// Reads the EDID through 256 register reads instead of a leaf, taking one EDID byte from
        /// each register.
        /// </summary>
        public static Edid GetEdidFromMemory(this HifApi api, IChip target)
        {
            // Addresses start at 0x96000000 and step by 4: index 0 gives 0x96000000, index 1 gives
            // 0x96000004, and index 255 gives 0x960003FC.
            var runnerItems = Enumerable.Range(0, 128 * 2)
                .Select(e =>
                {
                    return (uint)(0x96000000 + (e)  * 4);
                })
                .ToArray();

            // Keeps byte index 2 of each register value's BitConverter bytes, in the order
            // ReadRegs returns them.
            var values = api.ReadRegs(target, runnerItems)
                .Select(e => BitConverter.GetBytes(e.Value))
                .Select(e => e[2])
                .ToArray();

            // The first 128 bytes form the base block.
            var edid = values.Where((e, i) => i < 128).ToArray();

            // Byte 126 of the base block is the EDID extension-block count; only a count of
            // exactly 1 uses bytes 128 to 255, and any other value gives a zero-filled 128-byte
            // array.
            var edidExt = (edid[126] == 1) ? values.Where((e, i) => i >= 128).ToArray() : new byte[128]; // Set edidtExt as actual edid length(short or long)
            return new Edid(edid, edidExt);
        }

        /// <summary>
        /// Same handling as GetDanDefaultEdid: a failed read is logged and null is returned.
        /// </summary>
        public static Edid GetEdidFromLeaf(this HifApi api, IChip target)
        {
            DanEdidLeaf leaf = null;
            try
            {
                leaf = api.Get<DanEdidLeaf>(target);
            }
            catch (Exception e)
            {
                Logs.Default.Error($"Failed to get Edid.", e);
            }

            return leaf?.Edid;
        }

        #endregion

        #region LVDS

        /// <summary>
        /// Reads the status first; phy mode, lanes and clocks are read only when the result reports
        /// enabled, otherwise they keep the defaults of a new Lvds.
        /// </summary>
        public static Lvds GetLvds(this HifApi api, IChip target)
        {
            var lvds = new Lvds();

            lvds.Status = GetLvdsStatus(api, target);

            if (lvds.IsEnabled)
            {
                lvds.PhyMode = GetLvdsPhyMode(api, target);
                lvds.LanesMode0 = GetLvdsLanesMode0(api, target);
                lvds.LanesMode1 = GetLvdsLanesMode1(api, target);
                // Each clock is read only if the firmware supports its leaf; an unsupported clock
                // is left null rather than causing a failed read.
                lvds.Clock0 = LeafAddressExtensions.Supports(target.Firmware, LeafAddresses.LvdsClock0) ? GetLvdsClock0(api, target) : (int?)null;
                lvds.Clock1 = LeafAddressExtensions.Supports(target.Firmware, LeafAddresses.LvdsClock1) ? GetLvdsClock1(api, target) : (int?)null;
            }

            return lvds;
        }

        /// <summary>
        /// Maps the leaf's enabled flag onto the two InterfaceStatus values Enabled and Disabled.
        /// </summary>
        public static InterfaceStatus GetLvdsStatus(this HifApi api, IChip target)
        {
            if (!api.Get<LvdsLeaf>(target).IsEnabled)
            {
                return InterfaceStatus.Disabled;
            }

            return InterfaceStatus.Enabled;
        }

        public static LvdsPhyMode GetLvdsPhyMode(this HifApi api, IChip target)
        {
            return api.Get<LvdsPhyModeLeaf>(target).Mode;
        }

        public static LvdsLanesMode GetLvdsLanesMode0(this HifApi api, IChip target)
        {
            return api.Get<LvdsActiveLanes0Leaf>(target).LanesMode;
        }

        public static LvdsLanesMode GetLvdsLanesMode1(this HifApi api, IChip target)
        {
            return api.Get<LvdsActiveLanes1Leaf>(target).LanesMode;
        }

        public static int? GetLvdsClock0(this HifApi api, IChip target)
        {
            return api.Get<LvdsClock0Leaf>(target).Clock;
        }

        public static int? GetLvdsClock1(this HifApi api, IChip target)
        {
            return api.Get<LvdsClock1Leaf>(target).Clock;
        }

        #endregion

        #region MISC

        public static void ChangeBaudRate(this HifApi hif, IChip target, byte data)
        {
            // Builds a raw one-byte leaf directly rather than a typed leaf; the byte is sent
            // unchanged.
            var leaf = new Leaf(LeafAddresses.ChangeBaudRate) { Data = new byte[] { data } };
            hif.Set(target, leaf);
        }

        public static byte GetHdmiPixelClockLimit(this HifApi api, IChip target)
        {
            return api.Get<PixelClockLimitLeaf>(target).Value;
        }

        /// <summary>
        /// Chooses the source by target family; families other than VA1x to VA4x return Unknown
        /// without any read.
        /// </summary>
        public static OperationMode GetOperationMode(this HifApi api, IChip target, IChip local)
        {
            if (target.Family == ChipFamily.VA1x)
            {
                // VA1x reads from the target but hands the leaf the local chip's firmware, or null
                // when local is null.
                return api.Get<OperationModeLeaf>(x => x.LocalFirmware = local?.Firmware).On(target).Execute(x => x.OperationMode);
            }
            else if (target.Family == ChipFamily.VA2x)
            {
                // VA2x reads the mode from the local chip, not from the target.
                var operationMode = api.Get<OperationModeLeaf>().On(local).Execute(x => x.OperationMode);
                // Only the two CapPD modes are refined by the link mode: the overlay link modes
                // replace them, and any other link mode keeps the mode already read.
                if (operationMode == OperationMode.ActiveTransferCapPD || operationMode == OperationMode.ActiveTransferDanCapPD)
                {
                    // Target firmware below FW_7_4_3 reads the link-mode selection from the local
                    // chip; newer firmware reads the link mode from the target.
                    var linkModeLeaf = target.Firmware.Version < FirmwareVersion.FW_7_4_3
                        ? api.Get<LinkModeSelectionLeaf>().On(local).Execute(x => x.Mode)
                        : api.Get<LinkModeLeaf>().On(target).Execute(x => x.Mode);
                    switch (linkModeLeaf)
                    {
                        case LinkMode.INTERNAL_DAN_OVL: return OperationMode.ActiveTransferInternalDanOverlay;
                        case LinkMode.EXTERNAL_DAN_OVL: return OperationMode.ActiveTransferExternalDanOverlay;
                        default: return operationMode;
                    }
                }
                return operationMode;
            }
            else if (target.Family == ChipFamily.VA3x)
            {
                var operationMode = api.Get<OperationModeLeaf>().On(target).Execute(x => x.OperationMode);
                //in Vega-3 the rate is not included in the operation mode
                if (operationMode.IsLPPF() || operationMode.IsActive())
                {
                    // The rate leaf's mode replaces the first read rather than being combined with
                    // it.
                    operationMode = api.Get<OperationModeRateLeaf>().On(target).Execute(x => x.OperationMode);
                }
                return operationMode;
            }
            else if (target.Family == ChipFamily.VA4x)
            {
                return api.Get<OperationModeLeaf>().On(target).Execute(x => x.OperationMode);
            }
            else
            {
                return OperationMode.Unknown;
            }
        }

        /// <summary>
        /// This function takes care of some special case in DAN use case.
        /// To know specific state was SlowMode/FastMode or SlowLppf, Remote checks linkMode from DAN.
        /// </summary>
        /// <param name="prev">previous Operation mode</param>
        public static OperationMode GetOperationModeDanSpecialCase(this HifApi api, IChip target, IChip local, OperationMode prev)
        {
            // Repeats the VA2x refinement from GetOperationMode without a family check, but keeps
            // an overlay result already found.
            var operationMode = api.Get<OperationModeLeaf>().On(local).Execute(x => x.OperationMode);
            switch (operationMode)
            {
                case OperationMode.ActiveTransferCapPD:
                case OperationMode.ActiveTransferDanCapPD:
                    // An overlay prev is returned without reading the link mode again: prev
                    // ActiveTransferInternalDanOverlay with a CapPD read stays
                    // ActiveTransferInternalDanOverlay.
                    if (prev == OperationMode.ActiveTransferInternalDanOverlay || prev == OperationMode.ActiveTransferExternalDanOverlay)
                    {
                        return prev;
                    }

                    var linkModeLeaf = target.Firmware.Version < FirmwareVersion.FW_7_4_3
                        ? api.Get<LinkModeSelectionLeaf>().On(local).Execute(x => x.Mode)
                        : api.Get<LinkModeLeaf>().On(target).Execute(x => x.Mode);
                    switch (linkModeLeaf)
                    {
                        case LinkMode.INTERNAL_DAN_OVL:
                            return OperationMode.ActiveTransferInternalDanOverlay;
                        case LinkMode.EXTERNAL_DAN_OVL:
                            return OperationMode.ActiveTransferExternalDanOverlay;
                        default:
                            return operationMode;
                    }
                default:
                    return operationMode;
            }
        }

        /// <summary>
        /// Returns the auto LPPF mode from a single leaf read.
        /// </summary>
        public static AutoLPPFMode GetAutoLppfMode(this HifApi api, IChip target)
        {
            return api.Get<AutoLppfLeaf>(target).AutoLPPFMode;
        }

        public static float GetCableLength(this HifApi api, IChip chip)
        {
            // Delegates with a null partner, so a VA2x remote returns NaN.
            return GetCableLength(api, chip, null);
        }

        /// <summary>
        /// Decides whether the length is read from the chip or from its local partner; the
        /// partner's firmware, or null, is set on the leaf in either case.
        /// </summary>
        public static float GetCableLength(this HifApi api, IChip chip, IChip partner)
        {
            bool useLocal = false;

            // A VA2x remote can only be measured through a local partner; without one, NaN is
            // returned and no read occurs.
            if (chip.Family == ChipFamily.VA2x && chip.IsRemote())
            {
                if (partner?.IsLocal ?? false)
                {
                    useLocal = true;
                }
                else
                {
                    return float.NaN;
                }
            }

            // A VA3x chip reads from its partner only when the partner is a local VA2x; otherwise
            // it reads from itself.
            if (chip.Family == ChipFamily.VA3x)
            {
                if (partner?.Family == ChipFamily.VA2x)
                {
                    if (partner?.IsLocal ?? false)
                    {
                        useLocal = true;
                    }
                }
            }

            return api.Get<CableLengthLeaf>(x => x.PartnerFirmware = partner?.Firmware).On(useLocal ? partner : chip)
                .Execute(x => x.Length);
        }

        public static PamMode GetPam(this HifApi api, IChip target)
        {
            // Tries the Pam leaf first and then PamVa; firmware supporting neither gets PAM3
            // without any read.
            if (LeafAddresses.Pam.SupportedIn(target.Firmware))
            {
                // The Pam leaf is read with parameter 8.
                return api.GetP<PamLeaf>(8).On(target).Execute(l => l.Value);
            }
            else if (LeafAddresses.PamVa.SupportedIn(target.Firmware))
            {
                return api.Get<PamVaLeaf>().On(target).Execute(x => x.Pam);
            }
            else
            {
                return PamMode.PAM3;
            }
        }

        public static void ResetRetransmission(this HifApi api, IChip target)
        {
            // Writes a retransmission rate leaf holding 0.
            var leaf = new RetRateLeaf(0);
            api.Set(target, leaf);
        }

        public static Sfp GetSfp(this HifApi api, IChip target, params SfpField[] fields)
        {
            var sfp = new Sfp();

            // Performs one leaf read per requested field, in the given order, each with that
            // field's page, offset and length; with no fields the result is an empty Sfp.
            foreach (var item in fields)
            {
                var address = item.GetAddress();
                var data = api.GetP<SfpLeaf>(l => l.Init(address.Page, address.Offset, address.Length)).On(target)
                    .Execute(l => l.Data);

                sfp.AppendField(item, data);
            }

            return sfp;
        }
        #endregion

        public static UsbSample GetUsbSample(this HifApi api, IChip target, FirmwareVersion version)
        {
            // Copies the four endpoint values from one leaf read into a new sample.
            var data = api.Get<UsbAvailableEndpointsLeaf>(target);

            var sample = new UsbSample
            {
                FsLsInEndpoints = data.FsLsInEndpoints,
                FsLsOutEndpoints = data.FsLsOutEndpoints,
                HsInEndpoints = data.HsInEndpoints,
                HsOutEndpoints = data.HsOutEndpoints
            };

            return sample;
        }
    }
}
