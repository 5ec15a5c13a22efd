/*
 * Firmware capability checks that combine the leaves reported by Supports with version and chip
 * family rules. SupportsEdid and SupportsLMTool both test the multireg address and data leaves.
 * SupportsRxEdid and SupportsEdidSourceSelection build on SupportsEdid and add version or family
 * limits.
 */
using Privito.Abstractions;
using Privito.Discovering.Hif;

namespace ValUE.Business
{
    public static partial class FirmwareVersionExtensions
    {
        public static bool SupportsEdid(this IFirmware firmware)
        {
            // Because && binds tighter than ||, either both HDMI read-EDID leaves suffice, or both
            // multireg leaves are needed together with hot-plug detect support.
            return firmware.Supports(LeafAddresses.HdmiInReadEdid) && firmware.Supports(LeafAddresses.HdmiOutReadEdid) ||
                   firmware.Supports(LeafAddresses.MultiregAddress) && firmware.Supports(LeafAddresses.MultiregData) &&
                   firmware.SupportsHpd();
        }        
        public static bool SupportsHpd(this IFirmware firmware)
        {
            // Either the single Hpd leaf, or both HDMI in and out control/status leaves.
            return firmware.Supports(LeafAddresses.Hpd) ||
                   firmware.Supports(LeafAddresses.HdmiInControlStatus) &&
                   firmware.Supports(LeafAddresses.HdmiOutControlStatus);
        }

        public static bool SupportsRxEdid(this IFirmware firmware)
        {
            // Carmen firmware passes without the 6.1.0 version floor, but still needs EDID
            // support.
            return firmware.SupportsEdid() && (firmware.Version >= FirmwareVersion.FW_6_1_0 || firmware.Family == ChipFamily.Carmen);
        }

        public static bool SupportsEdidSourceSelection(this IFirmware firmware)
        {
            return firmware.SupportsEdid() &&
                   firmware.Family == ChipFamily.Atlantis &&
                   firmware.Version >= FirmwareVersion.FW_6_4_0;
        }

        public static bool SupportsEdidDataLeaf(this IFirmware firmware)
        {
            // Decided by version or family alone, without any leaf check.
            return firmware.Version >= FirmwareVersion.FW_6_4_6 || firmware.Family == ChipFamily.Carmen;
        }

        public static bool SupportsLMTool(this IFirmware firmware)
        {
            return firmware.Supports(LeafAddresses.MultiregAddress) && firmware.Supports(LeafAddresses.MultiregData);
        }
    }
}
