using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonTxMaxErrorAB Reg (Address : 0x6000 0022)
    // Bits  Name            Description
    // 15:0   Max_Error_ch_A  Max error of channel A
    // 31:16  Max_Error_ch_B  Max error of channel B
    public class MaxErrorABReg : Reg
    {
        public MaxErrorABReg() : base(RegDefs.REG_AYALON_TX_MAXERROR_AB)
        {
        }

        public int ChannelA => (int)Value & 0xffff;
        /// <summary>
        /// The shift binds before the mask, so this reads the upper 16 bits.
        /// </summary>
        public int ChannelB => (int)Value >> 16 & 0xffff;
    }
}
