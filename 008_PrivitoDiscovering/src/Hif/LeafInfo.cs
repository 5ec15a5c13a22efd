/*
 * Pairs a leaf address with the firmware versions that support it, and converts implicitly to
 * LeafAddress or uint.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class LeafInfo
    {
        public LeafAddress Address { get; }
        public FirmwareVersionSet Versions { get; }

        public LeafInfo(LeafAddress address, FirmwareVersionSet versions)
        {
            Address = address;
            Versions = versions;
        }

        public bool SupportedIn(IFirmware firmware)
        {
            // A null Versions set means no restriction, so the leaf counts as supported on every
            // firmware.
            return Versions?.Includes(firmware.Family, firmware.Version) ?? true;
        }

        public bool SupportedIn(ChipFamily family, FirmwareVersion version)
        {
            return Versions?.Includes(family, version) ?? true;
        }

        /// <summary>
        /// Converts through the LeafAddress value; a null LeafInfo throws NullReferenceException on
        /// either conversion.
        /// </summary>
        public static implicit operator uint(LeafInfo other)
        {
            return (uint)other.Address;
        }

        public static implicit operator LeafAddress(LeafInfo other)
        {
            return other.Address;
        }
    }
}
