/*
 * Reads the firmware info register, whose address depends on chip family and, for Gen1Plus, also
 * on chip side.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [RegDefinition(0x800003C4, ChipFamily.Gen1)]
    [RegDefinition(0x80000404, ChipFamily.Gen1Plus, ChipSide.Left)]
    [RegDefinition(0x80000294, ChipFamily.Gen1Plus, ChipSide.Right)]
    [RegDefinition(0x80000F44, ChipFamily.Gen2)]
    [RegDefinition(0x80000F44, ChipFamily.Gen3)]
    [RegDefinition((uint)RegAddresses.FIRMWARE_INFO_VA70XX, ChipFamily.Va7044)]
    public class FirmwareInfoReg : Reg
    {
        /// <summary>
        /// The raw 32-bit value is turned into bytes and parsed in register context.
        /// </summary>
        public FirmwareInfo Firmware => FirmwareInfo.Parse(ByteConverter.GetBytes(Value), FirmwareParsingContext.Register);
    }
}
