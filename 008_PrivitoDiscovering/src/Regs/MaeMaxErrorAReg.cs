using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonRxMaeMaxErrorA Reg (Address : 0x6000 0029)
    // Bits  Name            Description
    // 15:0   MAE            Mean Absolute Error
    // 26:17  Max_Error      Max error
    public class MaeMaxErrorAReg : Reg
    {
        public MaeMaxErrorAReg() : base(RegDefs.REG_AYALON_RX_MAE_MAXERROR_A)
        {
        }

        public int Mae => (int)Value & 0xffff;
        /// <summary>
        /// The mask keeps bits 17 to 26, a 10-bit value from 0 to 1023.
        /// </summary>
        public int MaxError => ((int)Value & 0x07FE0000) >> 17;
    }
}
