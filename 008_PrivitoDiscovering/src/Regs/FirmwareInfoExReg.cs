using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    /// <summary>
    /// Declares only the addresses for Gen2, Gen3 and VA7044, and no fields.
    /// </summary>
    [RegDefinition(0x9001002C, ChipFamily.Gen2)]
    [RegDefinition(0x9004002C, ChipFamily.Gen3)]
    [RegDefinition((uint)RegAddresses.FIRMWARE_INFO_EX_VA7044, ChipFamily.Va7044)]
    public class FirmwareInfoExReg : Reg
    {
    }
}
