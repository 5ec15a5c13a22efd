/*
 * Ushort codes 0x00 to 0x0D naming the events a TrigStr can select, from PreHeadOut0 through
 * DHC_trig, with no gaps.
 */
namespace ValUE.Business.Hif
{
    public enum TrigStr : ushort
    {
        PreHeadOut0 = 0x00,
        PreHeadOut1 = 0x01,
        err_2k = 0x02,
        err_2k1 = 0x03,
        too_big_err = 0x04,
        nbic_rst = 0x05,
        mse = 0x06,
        RXQ_change = 0x07,
        RXQ_val = 0x08,
        PRI_STM_change = 0x09,
        PRI_STM_val = 0x0A,
        SW_trig = 0x0B,
        TB_bit = 0x0C,
        DHC_trig = 0x0D,
    }
}
