/*
 * Places the EEPROM status register, polled for its busy bit 0, at Ayalon addresses only.
 */
using Privito.Abstractions;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Programming.Dbg
{
    [RegDefinition(0x80000054, ChipFamily.Ayalon, ChipSide.Line)]
    [RegDefinition(0x80000048, ChipFamily.Ayalon, ChipSide.Pc)]
    public class EepromStatusReg : Reg
    {
    }
}
