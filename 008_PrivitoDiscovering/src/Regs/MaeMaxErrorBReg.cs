using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonRxMaeMaxErrorB Reg (Address : 0x6000 002a)
    // Bits  Name            Description
    // 15:0   MAE            Mean Absolute Error
    // 26:17  Max_Error      Max error
    public class MaeMaxErrorBReg : Reg
    {
        public MaeMaxErrorBReg() : base(RegDefs.REG_AYALON_RX_MAE_MAXERROR_B)
        {
        }

        public int Mae => (int)Value & 0xffff;
        /// <summary>
        /// Same layout as channel A: bits 17 to 26 give a value up to 1023.
        /// </summary>
        public int MaxError => ((int)Value & 0x07FE0000) >> 17;
    }
}
