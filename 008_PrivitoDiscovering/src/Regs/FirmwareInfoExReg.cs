using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    /// <summary>
    /// Declares only the addresses for Gen2 and Gen3 and no fields.
    /// </summary>
    [RegDefinition(0x9001002C, ChipFamily.Gen2)]
    [RegDefinition(0x9004002C, ChipFamily.Gen3)]
    public class FirmwareInfoExReg : Reg
    {
    }
}
