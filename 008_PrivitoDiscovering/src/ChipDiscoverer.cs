/*
 * Holds the chip connection, local firmware and display flags shared by the discovery methods.
 * Discover picks one strategy in a fixed order: Ayalon, mixed HIF1, VCP, analog PHY, else
 * defaults. Each strategy writes its values into one ChipDiscoveryResults, which is then returned;
 * a field a strategy does not set is not written.
 */
using System;
using System.Linq.Expressions;

using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Discovering.Dbg;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using Privito.Discovering.Regs;

namespace Privito.Discovering
{
    public partial class ChipDiscoverer
    {
        public IChipConnection Chip { get; }

        public IFirmware LocalFirmware { get; }

        /// <summary>
        /// Without local firmware, the family falls back to the enum's default and the version to
        /// FirmwareVersion.Empty.
        /// </summary>
        public ChipFamily LocalFamily => LocalFirmware?.Family ?? default;

        public FirmwareVersion LocalVersion => LocalFirmware?.Version ?? FirmwareVersion.Empty;

        public bool ShowDeviceDescriptionString { get; set; }

        public bool ShowProductType { get; set; }

        public bool ShowUserDeviceDescriptionString { get; set; }

        public bool IsAdminMode { get; set; }

        public ChipDiscoverer(IChipConnection chip)
            : this(chip, localFirmware: null)
        {
        }

        /// <summary>
        /// An explicit local firmware wins. Otherwise a local chip uses its own firmware and a
        /// remote chip leaves LocalFirmware null, which skips the single-lane check in DiscoverVcp.
        /// </summary>
        public ChipDiscoverer(IChipConnection chip, IFirmware localFirmware)
        {
            Chip = chip;
            LocalFirmware = localFirmware ?? (chip.IsLocal ? chip.Firmware : null);
        }

        public ChipDiscoveryResults Discover()
        {
            var results = new ChipDiscoveryResults();

            // Ayalon is tested first, so an Ayalon chip goes to DiscoverAyalon whatever its
            // protocol.
            if (Chip.Family == ChipFamily.Ayalon)
            {
                DiscoverAyalon(results);
            }
            else if (Chip.IsMixedHif1())
            {
                DiscoverMixedHif1(results);
            }
            else if (Chip.PortConnection.Protocol.SupportsVcp())
            {
                DiscoverVcp(results);
            }
            else if (Chip.Family.IsAPhy())
            {
                DiscoverAPhy(results);
            }
            else
            {
                // A chip matching no strategy gets empty flash and chip id and null descriptive
                // fields.
                results
                    .Set(c => c.Flash, FlashInfo.Empty(Chip.Family))
                    .Set(c => c.RifDbgSelector, null)
                    .Set(c => c.VendorId, null)
                    .Set(c => c.UniqueChipId, ChipIdentity.Empty)
                    .Set(c => c.DeviceDescriptionString, null)
                    .Set(c => c.ProductType, null)
                    .Set(c => c.UserDeviceDescriptionString, null);
            }

            return results;
        }

        void DiscoverAPhy(ChipDiscoveryResults results)
        {
            // GardenaUlck returns with nothing set; other analog PHY chips only read firmware info
            // over register access.
            if (Chip.Family == ChipFamily.GardenaUlck)
            {
                return;
            }

            var api = new RegApi(Chip.PortConnection);
            var firmwareInfo = api.ReadAPhyFirmwareInfo(Chip);
            results.Set(c => c.Firmware, firmwareInfo);
        }

        /// <summary>
        /// Reads Ayalon memory and descriptive data according to the protocol. These reads are not
        /// wrapped in Get, so a failure propagates out of Discover. Memory sizes are divided by
        /// 1024, for example 65536 bytes becomes 64.
        /// </summary>
        void DiscoverAyalon(ChipDiscoveryResults results)
        {
            // Over JTAG debug, safe burn is reported as unsupported, the descriptive fields are
            // null and no flash info is set.
            if (Chip.PortConnection.Protocol == ProtocolType.JtagDbg)
            {
                var api = new DbgApi(Chip.GetActiveTransport());
                results
                    .Set(c => c.SupportsSafeBurn, false)
                    .Set(c => c.AyalonMemorySize, api.ReadFlashSize(Chip) / 1024)
                    .Set(c => c.AyalonMemoryType, api.GetMemoryType(Chip))
                    .Set(c => c.VendorId, null)
                    .Set(c => c.DeviceDescriptionString, null)
                    .Set(c => c.ProductType, null)
                    .Set(c => c.UserDeviceDescriptionString, null);
            }
            else if (Chip.PortConnection.Protocol.SupportsHif1())
            {
                var hif1 = new Hif1Api(Chip.GetActiveTransport());

                results
                    .Set(c => c.Flash, hif1.GetAyalonFlashInfo(Chip))
                    .Set(c => c.SupportsSafeBurn, hif1.SafeBurnSupported(Chip))
                    .Set(c => c.AyalonMemorySize, hif1.GetEpromSize(Chip) / 1024)
                    .Set(c => c.AyalonMemoryType, hif1.GetMemoryType(Chip, false))
                    .Set(c => c.VendorId, hif1.GetVendorId(Chip, false))
                    .Set(c => c.DeviceDescriptionString, ShowDeviceDescriptionString ? hif1.GetDeviceDescriptionString(Chip, false) : null)
                    .Set(c => c.ProductType, ShowProductType ? hif1.GetProductType(Chip) : (ProductType?)null)
                    .Set(c => c.UserDeviceDescriptionString, null);
            }
            else if (Chip.PortConnection.Protocol.SupportsVcp())
            {
                // Reading Ayalon over VCP needs local Ahura firmware 7.0.3 or newer, or local
                // Callisto firmware 3.3.5 or newer; product type and user description are read
                // only with Ahura.
                if ((LocalFamily == ChipFamily.Ahura && LocalVersion >= FirmwareVersion.FW_7_0_3)
                    || (LocalFamily == ChipFamily.Callisto && LocalVersion >= FirmwareVersion.FW_3_3_5))
                {
                    var api = new HifApi(Chip.GetActiveTransport());

                    results
                        .Set(c => c.Flash, api.GetAyalonFlashInfoOverVCP(Chip))
                        .Set(c => c.SupportsSafeBurn, api.GetAyalonSafeBurnSupported(Chip))
                        .Set(c => c.AyalonMemorySize, api.GetAyalonEepromSizeOverVCP(Chip) / 1024)
                        .Set(c => c.VendorId, api.GetVendorId(Chip))
                        .Set(c => c.ProductType, ShowProductType && LocalFamily == ChipFamily.Ahura ? api.GetProductType(Chip) : (ProductType?)null)
                        .Set(c => c.DeviceDescriptionString, api.GetDeviceDescriptionString(Chip))
                        .Set(c => c.UserDeviceDescriptionString, ShowUserDeviceDescriptionString && LocalFamily == ChipFamily.Ahura ? api.GetUserDeviceDescriptionString(Chip) : null)
                        .Set(c => c.UniqueChipId, api.GetUniqueChipId(Chip));
                }
                else
                {
                    // Otherwise the descriptive fields are null and the chip id is empty, while
                    // flash, safe burn and memory are left unset.
                    results
                        .Set(c => c.VendorId, null)
                        .Set(c => c.ProductType, null)
                        .Set(c => c.DeviceDescriptionString, null)
                        .Set(c => c.UserDeviceDescriptionString, null)
                        .Set(c => c.UniqueChipId, ChipIdentity.Empty);
                }
            }
        }
    }
}
