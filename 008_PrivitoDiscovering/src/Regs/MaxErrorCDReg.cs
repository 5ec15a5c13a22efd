using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonTxMaxErrorCD Reg (Address : 0x6000 0023)
    // Bits  Name            Description
    // 15:0   Max_Error_ch_C  Max error of channel C
    // 31:16  Max_Error_ch_D  Max error of channel D
    public class MaxErrorCDReg : Reg
    {
        public MaxErrorCDReg() : base(RegDefs.REG_AYALON_TX_MAXERROR_CD)
        {
        }

        public int ChannelC => (int)Value & 0xffff;
        /// <summary>
        /// The shift binds before the mask, so channel D is bits 16 to 31.
        /// </summary>
        public int ChannelD => (int)Value >> 16 & 0xffff;
    }
}
