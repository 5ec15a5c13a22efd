using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // ACMDConfigCtrlReg (Addresses : 0x9104 and as many as 4 links)
    // Bits    Name      Description
    // 14:0    UpdateId    Do not use
    [RegDefinition(0x9104, @case: 0)]
    [RegDefinition(0x9904, @case: 1)]
    [RegDefinition(0xA104, @case: 2)]
    [RegDefinition(0xA904, @case: 3)]
    public class AcmdConfigCtrlReg : Reg
    {
        /// <summary>
        /// Bits 0 to 14 make a 15-bit field. The four case addresses are 0x800 apart, one per link.
        /// </summary>
        [RegFieldDefinition(0, 15)]
        public uint UpdateId
        {
            get { return FieldValue("UpdateId"); }
            set { FieldValue(value, "UpdateId"); }
        }
    }
}
