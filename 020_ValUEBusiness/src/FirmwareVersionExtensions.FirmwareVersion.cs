/*
 * Version rules used to decide which builds and chip sides offer a default EDID.
 */
using Privito.Abstractions;

namespace ValUE.Business
{
    public static partial class FirmwareVersionExtensions
    {
        public static bool IsAeMediaDemo(this FirmwareVersion version)
        {
            return FirmwareVersion.FW_7_0_5_2 <= version && version < FirmwareVersion.FW_7_0_6;
        }

        public static bool SupportsDefaultEdid(this FirmwareVersion version, ChipSide side)
        {
            return version.IsAeMediaDemo() || side == ChipSide.Carmen;
        }

    }
}
