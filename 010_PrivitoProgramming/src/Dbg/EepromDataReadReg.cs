/*
 * Places the EEPROM data-read register at 0x8000005C on the Line side and 0x80000050 on the Pc
 * side, for both Ayalon and Rudi.
 */
using Privito.Abstractions;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Programming.Dbg
{
    [RegDefinition(0x8000005C, ChipFamily.Ayalon, ChipSide.Line)]
    [RegDefinition(0x80000050, ChipFamily.Ayalon, ChipSide.Pc)]
    [RegDefinition(0x8000005C, ChipFamily.Rudi, ChipSide.Line)]
    [RegDefinition(0x80000050, ChipFamily.Rudi, ChipSide.Pc)]
    public class EepromDataReadReg : Reg
    {
    }
}
