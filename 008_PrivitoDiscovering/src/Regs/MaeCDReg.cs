using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // AyalonTxMaeCD Reg (Address : 0x6000 0021)
    // Bits    Name      Description
    // 15:0    MAE_ch_C  MAE of channel C
    // 31:16   MAE_ch_D  MAE of channel D
    public class MaeCDReg : Reg
    {
        public MaeCDReg() : base(RegDefs.REG_AYALON_TX_MAE_CD)
        {
        }

        /// <summary>
        /// The low half holds channel C and the high half channel D.
        /// </summary>
        public int ChannelC => (int)Value & 0xffff;
        public int ChannelD => (int)(Value >> 16) & 0xffff;
    }
}
