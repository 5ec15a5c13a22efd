/*
 * Places the EEPROM data-write register at 0x80000058 on the Line side and 0x8000004C on the Pc
 * side, for Ayalon and Rudi alike.
 */
using Privito.Abstractions;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Programming.Dbg
{
    [RegDefinition(0x80000058, ChipFamily.Ayalon, ChipSide.Line)]
    [RegDefinition(0x8000004C, ChipFamily.Ayalon, ChipSide.Pc)]
    [RegDefinition(0x80000058, ChipFamily.Rudi, ChipSide.Line)]
    [RegDefinition(0x8000004C, ChipFamily.Rudi, ChipSide.Pc)]
    public class EepromDataWriteReg : Reg
    {
    }
}
