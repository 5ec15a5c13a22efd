/*
 * Reads a chip's discovery data over VCP through one HifApi. Firmware comes first, because every
 * later branch keys on its family, wait state and supported leaves; then come flash layout,
 * family-specific extras, description fields, fiber state, unique id and link role.
 * BuildGen3FlashInfo merges the parsed bank header with the flash info the chip reports. The small
 * helper getters turn a failed optional read into a logged warning plus a neutral value, so
 * discovery can continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace Privito.Discovering
{
    public partial class ChipDiscoverer
    {
        void DiscoverVcp(ChipDiscoveryResults results)
        {
            var api = new HifApi(Chip.GetActiveTransport());
            // A ChipInfo copy of the connection is built so the firmware read below can be
            // attached to it and seen by later checks such as Supports and IsWaitState.
            var chip = new ChipInfo
            {
                Address = Chip.Address,
                IsLocal = Chip.IsLocal,
                Family = Chip.Family,
                Type = Chip.Type,
                Side = Chip.Side,
            };

            IFirmware firmware;
            if (chip.Family == ChipFamily.Ite)
            {
                firmware = api.GetIteFirmwareInfo(chip);
            }
            else
            {
                // Non-Ite firmware gets its sub product family resolved from the chip type before
                // anything else reads it.
                firmware = api.GetFirmwareInfo(chip);
                firmware.ResolveSubProductFamily(chip.Type);
            }

            chip.Firmware = firmware;
            results.Set(c => c.Firmware, firmware);

            if (chip.Family.IsHdbtGen3())
            {
                // A chip in wait state gets empty flash info and skips every query in the else
                // branch, but the flash role check below still runs.
                if (chip.Firmware.IsWaitState)
                {
                    results.Set(c => c.Flash, FlashInfo.Empty(chip.Family));
                }
                else
                {
                    // The assignment stores the wait-for-host flag on the firmware object and also
                    // decides the branch; a failed read yields false through Get. When a local
                    // Gen3 chip waits for host, the method returns here, leaving flash, USB modes,
                    // RIF debug selector, description fields, fiber state, unique id and link role
                    // unset.
                    if (chip.IsLocal && chip.Firmware is Gen3FirmwareInfo firmwareInfo && (firmwareInfo.IsWaitForHost = Get(() => api.GetWaitForHost(chip), "Failed to get Wait For Host Status")))
                    {
                        return;
                    }

                    var currentBank = api.GetCurrentBank(chip);

                    // On Va60xx families a current bank of 0 yields a flash info carrying only
                    // that bank number instead of the full header merge.
                    if (currentBank == 0 && chip.Family.IsVa60xx())
                    {
                        results.Set(c => c.Flash, new Gen3FlashInfo(chip.Family) { CurrentBank = currentBank });
                    }
                    else
                    {
                        results.Set(c => c.Flash, BuildGen3FlashInfo(api, chip));
                    }

                    if (chip.Family == ChipFamily.Callisto)
                    {
                        results.Set(c => c.Gender, api.GetGender(chip));
                    }

                    if (chip.SupportsUsb2())
                    {
                        results.Set(c => c.Usb2Mode, GetCurrentUsb2Mode(api, chip));
                    }

                    if (chip.SupportsUsb3())
                    {
                        results.Set(c => c.Usb3Mode, GetCurrentUsb3Mode(api, chip));
                    }

                    // Single lane status is read from the local chip and needs local firmware that
                    // supports the leaf; IC_VENICE_V1 is excluded.
                    if (chip.Type != ChipType.IC_VENICE_V1 && LocalFirmware?.Supports(LeafAddresses.HdbtSingleLaneEnabled) == true)
                    {
                        results.Set(c => c.IsHdbtSingleLaneEnabled, GetIsHdbtSingleLaneEnabled(api));
                    }
                }

                // Flash role applies to Va60xx families only. Callisto6xx additionally needs
                // firmware 1.11.0 or newer; other Va60xx families have no version check.
                if (chip.Family.IsVa60xx() && ((chip.Family == ChipFamily.Callisto6xx && chip.Firmware.Version >= FirmwareVersion.FW_1_11_0) || chip.Family != ChipFamily.Callisto6xx))
                {
                    var straps = api.Get<StrapsLeaf>(chip);
                    results.Set(c => c.FlashRole, straps.IsExternalFlashMaster ? FlashAccessRole.Master : FlashAccessRole.Slave);
                }
            }
            else if (chip.Family == ChipFamily.Ite)
            {
                // Ite flash is modelled as one configuration bank numbered 1 holding the firmware
                // just read. Size and used space both come from the bank size; for example, 8192
                // bytes gives 8 KB used.
                var flash = new IteFlashInfo
                {
                    Banks = new BankInfo[]
                    {
                        new BankInfo
                        {
                            Number = 1,
                            Family = ChipFamily.Ite,
                            Type = BankType.Configuration,
                            Firmware = firmware,
                        },
                    },
                };
                flash.Banks[0].SizeB = flash.GetBankSize(0);
                flash.Banks[0].UsedSpaceKB = flash.GetBankSize(0) / 1024;
                results.Set(c => c.Flash, flash);
            }
            else
            {
                results.Set(c => c.Flash, api.GetFlashInfo(chip));
            }

            // The RIF debug selector is read only in admin mode on firmware that supports it;
            // otherwise null is stored explicitly.
            var rifDbgSelector = IsAdminMode && chip.Firmware.Supports(LeafAddresses.RifDbgSelector)
                ? (RifDbgSelectorMode?)api.GetRifDbgSelectorMode(chip, false)
                : null;
            results.Set(c => c.RifDbgSelector, rifDbgSelector);

            // For families other than Va60xx and Venice2, the HDBT subsystem state gates the
            // product, vendor and both description reads. Firmware without the subsystem leaf
            // counts as disabled, so those values become null.
            if (!chip.Family.IsVa60xx() && chip.Family != ChipFamily.Venice2)
            {
                var hdbtEnabled = chip.Firmware.Supports(LeafAddresses.ChipEnabledSubsystems)
                    ? GetHdbtStatus(api, chip)
                    : false;

                results
                    .Set(c => c.HdbtEnabled, hdbtEnabled)
                    .Set(c => c.DeviceDescriptionString, GetDeviceDescriptionString(api, chip, hdbtEnabled))
                    .Set(c => c.ProductType, GetProductType(api, chip, hdbtEnabled))
                    .Set(c => c.VendorId, GetVendorId(api, chip, hdbtEnabled))
                    .Set(c => c.UserDeviceDescriptionString, GetUserDeviceDescriptionString(api, chip, hdbtEnabled));
            }
            else
            {
                // These families get no device description, product type or vendor id; only the
                // user description is read, gated on firmware support of its leaf.
                results
                    .Set(c => c.DeviceDescriptionString, null)
                    .Set(c => c.ProductType, null)
                    .Set(c => c.VendorId, null)
                    .Set(c => c.UserDeviceDescriptionString, GetUserDeviceDescriptionString(api, chip, chip.Firmware.Supports(LeafAddresses.UserDeviceDescriptionString)));
            }

            // Link role is queried only for Venice2 and Va60xx families; all others are reported
            // as Leaf.
            results
                .Set(c => c.FiberEnabled, chip.SupportsFiber() ? api.GetFiberEnabled(chip) : false)
                .Set(c => c.UniqueChipId, api.GetUniqueChipId(chip))
                .Set(c => c.LinkRole, chip.Family == ChipFamily.Venice2 || chip.Family.IsVa60xx() ? GetLinkRole(api, chip) : LinkRole.Leaf);
        }

        /// <summary>
        /// Builds Gen3 flash info by parsing the bank table from the header of bank 0 and merging
        /// each parsed bank into the matching bank of the chip's reported flash info. The casts
        /// require this family's flash info to be a Gen3FlashInfo, otherwise InvalidCastException
        /// is thrown.
        /// </summary>
        public static FlashInfo BuildGen3FlashInfo(HifApi api, IChip chip)
        {
            if (chip.Firmware.IsWaitState)
            {
                return FlashInfo.Empty(chip.Family);
            }

            var flash = (Gen3FlashInfo)api.GetFlashInfo(chip);
            var banks = new List<BankInfo>();

            // For families outside HDBT Gen3, active bank stays 1 and active UPT stays null, since
            // neither is queried for them.
            byte activeBank = 1;
            byte? activeUpt = null;
            if (chip.Family.IsHdbtGen3())
            {
                activeBank = api.GetActiveBank(chip);

                // Callisto6xx reports the active UPT bank only from firmware 1.12.1 on; other Gen3
                // families always query it.
                if (chip.Family == ChipFamily.Callisto6xx)
                {
                    if (chip.Firmware.Version >= FirmwareVersion.FW_1_12_1)
                    {
                        activeUpt = api.GetActiveUptBank(chip);
                    }
                }
                else
                {
                    activeUpt = api.GetActiveUptBank(chip);
                }
            }

            var headerData = api.GetBankHeader(chip, 0);
            foreach (var bank in BankInfo.ParseFlashHeader(headerData))
            {
                // A bank the chip already reports keeps its own object and firmware, taking
                // family, address, size and parent from the header. A bank found only in the
                // header is added with empty firmware.
                var info = flash.Banks.FirstOrDefault(x => x.Number == bank.Number);

                if (info != null)
                {
                    info.Family = bank.Family;
                    info.StartAddress = bank.StartAddress;
                    info.SizeB = bank.SizeB;
                    info.ParentBankNumber = bank.ParentBankNumber;

                    if (info.Type == BankType.Key)
                    {
                        // The first four bytes of the bank header are reversed so that
                        // BitConverter on a little-endian host reads them as big-endian. For bytes
                        // 00 40 4C 05 the value is 0x00404C05, giving setup 1 (bits 22 to 31),
                        // board 1 (bits 14 to 21), device 3 (bits 10 to 13) and file version 5
                        // (bits 0 to 9).
                        var header = api.GetBankHeader(chip, (byte)bank.Number).Take(4).Reverse().ToArray();
                        var extension = BitConverter.ToUInt32(header, 0);

                        info.Setup = (extension & 0xFFC00000) >> 22;
                        info.Board = (extension & 0x3FC000) >> 14;
                        info.Device = (extension & 0x3C00) >> 10;
                        info.FileVersion = extension & 0x3FF;

                        // On a Cheetah chip, a key bank labelled Callisto6xx is relabelled
                        // Cheetah.
                        if (chip.Family == ChipFamily.Cheetah && info.Family == ChipFamily.Callisto6xx)
                        {
                            info.Family = ChipFamily.Cheetah;
                        }
                    }

                    banks.Add(info);
                }
                else
                {
                    bank.Firmware = FirmwareInfo.Empty;
                    banks.Add(bank);
                }
            }

            // The result starts from a fresh empty Gen3 flash info, keeps banks in header order
            // and copies current bank and UPT from the reported flash info.
            var result = (Gen3FlashInfo)FlashInfo.Empty(chip.Family);
            result.Banks = banks.ToArray();
            result.CurrentBank = flash.CurrentBank;
            result.CurrentUpt = flash.CurrentUpt;
            result.ActiveBank = activeBank;
            result.ActiveUpt = activeUpt;

            return result;
        }

        /// <summary>
        /// Both USB mode getters log a failure and return UsbMode.Null, so discovery continues.
        /// </summary>
        UsbMode GetCurrentUsb2Mode(HifApi api, IChip chip)
        {
            try
            {
                return api.GetUsb2Mode(chip);
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Current Usb2 Mode"), ex);
                return UsbMode.Null;
            }
        }

        UsbMode GetCurrentUsb3Mode(HifApi api, IChip chip)
        {
            try
            {
                return api.GetUsb3Mode(chip);
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Current Usb3 Mode"), ex);
                return UsbMode.Null;
            }
        }

        /// <summary>
        /// Always asks the local chip, addressed as VcpNetworkAddress.Local with LocalFirmware,
        /// whatever chip is being discovered; a failure yields false.
        /// </summary>
        bool GetIsHdbtSingleLaneEnabled(HifApi api)
        {
            try
            {
                var local = new ChipInfo { Address = VcpNetworkAddress.Local, Firmware = LocalFirmware };
                return api.IsHdbtSingleLaneEnabled(local);
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Hdbt SingleLane Enabled status"), ex);
                return false;
            }
        }

        /// <summary>
        /// Reads HDBT enabled from the chip subsystem status, passing LocalFirmware; a failed read
        /// logs a warning and counts as disabled.
        /// </summary>
        bool GetHdbtStatus(HifApi api, IChip chip)
        {
            try
            {
                return api.GetChipSubsystemsStatus(chip, LocalFirmware).HdbtEnabled;
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Hdbt Status"), ex);
                return false;
            }
        }

        /// <summary>
        /// Product type, vendor id and both description getters share one pattern. Each reads only
        /// when its flags allow and returns null both when skipped and when the read throws,
        /// logging a warning in the latter case.
        /// </summary>
        ProductType? GetProductType(HifApi api, IChip chip, bool hdbtEnabled)
        {
            ProductType? productType = null;

            try
            {
                if (ShowProductType && hdbtEnabled)
                {
                    productType = api.GetProductType(chip);
                }
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Product Type"), ex);
            }

            return productType;
        }

        /// <summary>
        /// Returns the role of the first port whose type is Link. Puma checks only port 0; other
        /// families check port 0 then port 1. A port whose read throws is skipped, and a chip in
        /// wait state or with no link port is a Leaf.
        /// </summary>
        LinkRole GetLinkRole(HifApi api, IChip chip)
        {
            if (chip.Firmware.IsWaitState)
            {
                return LinkRole.Leaf;
            }

            var ports = chip.Family == ChipFamily.Puma ? new byte[] { 0x00 } : new byte[] { 0x00, 0x01 };

            foreach (var port in ports)
            {
                PortRoutingInfoLeaf portRoutingInfo = null;

                try
                {
                    portRoutingInfo = api.GetP<PortRoutingInfoLeaf>(l => l.Init(port)).On(chip).Execute(false);
                }
                catch (Exception ex)
                {
                    Logs.Get(api.PortName).Warn(new DiscoveryLogMessage($"Failed to get leaf {nameof(PortRoutingInfoLeaf)} on port {port:X2}."), ex);
                    continue;
                }

                if (portRoutingInfo.PortType == LinkType.Link)
                {
                    return portRoutingInfo.PortRole;
                }
            }

            return LinkRole.Leaf;
        }

        /// <summary>
        /// Vendor id depends only on HDBT being enabled, not on a display flag.
        /// </summary>
        VendorId? GetVendorId(HifApi api, IChip chip, bool hdbtEnabled)
        {
            VendorId? id = null;

            try
            {
                if (hdbtEnabled)
                {
                    id = api.GetVendorId(chip);
                }
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Vendor Id"), ex);
            }

            return id;
        }

        string GetDeviceDescriptionString(HifApi api, IChip chip, bool hdbtEnabled)
        {
            string description = null;

            try
            {
                if (ShowDeviceDescriptionString && hdbtEnabled)
                {
                    description = api.GetDeviceDescriptionString(chip);
                }
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get Device Description String"), ex);
            }

            return description;
        }

        string GetUserDeviceDescriptionString(HifApi api, IChip chip, bool isSupported)
        {
            string desciption = null;

            try
            {
                if (ShowUserDeviceDescriptionString && isSupported)
                {
                    desciption = api.GetUserDeviceDescriptionString(chip);
                }
            }
            catch (Exception ex)
            {
                Logs.Get(api.PortName).Warn(new DiscoveryLogMessage("Failed to get User Device Description String"), ex);
            }

            return desciption;
        }
    }
}
