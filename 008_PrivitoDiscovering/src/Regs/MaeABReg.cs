using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonTxMaeAB Reg (Address : 0x6000 0020)
    // Bits    Name      Description
    // 15:0    MAE_ch_A  MAE of channel A
    // 31:16   MAE_ch_B  MAE of channel B
    public class MaeABReg : Reg
    {
        public MaeABReg() : base(RegDefs.REG_AYALON_TX_MAE_AB)
        {
        }

        /// <summary>
        /// The low 16 bits hold channel A and the high 16 bits channel B, so 0x00050003 gives A=3
        /// and B=5.
        /// </summary>
        public int ChannelA => (int)Value & 0xffff;
        public int ChannelB => (int)(Value >> 16) & 0xffff;
    }
}
