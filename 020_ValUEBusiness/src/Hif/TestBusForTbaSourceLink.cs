/*
 * Test bus selections for the Link source, coded 0x0B through 0x27 with no gaps. Codes below 0x0B
 * have no member here.
 */
namespace ValUE.Business.Hif
{
    public enum TestBusForTbaSourceLink : byte
    {
        /// <summary>
        /// The twelve Mic buffers run in order from Mic0 at 0x0B to Mic11 at 0x16, so Mic n has
        /// code 0x0B + n, for example Mic5 is 0x10.
        /// </summary>
        snk_pcs_pak_buf_Mic0 = 0x0B,
        snk_pcs_pak_buf_Mic1 = 0x0C,
        snk_pcs_pak_buf_Mic2 = 0x0D,
        snk_pcs_pak_buf_Mic3 = 0x0E,
        snk_pcs_pak_buf_Mic4 = 0x0F,
        snk_pcs_pak_buf_Mic5 = 0x10,
        snk_pcs_pak_buf_Mic6 = 0x11,
        snk_pcs_pak_buf_Mic7 = 0x12,
        snk_pcs_pak_buf_Mic8 = 0x13,
        snk_pcs_pak_buf_Mic9 = 0x14,
        snk_pcs_pak_buf_Mic10 = 0x15,
        snk_pcs_pak_buf_Mic11 = 0x16,
        snk_pcs_pam04_to_pamxx_mic = 0x17,
        snk_pcs_pam08_to_pam16_mic = 0x18,
        src_pcs_if_mic = 0x19,
        hdbt_hlic_testbus = 0x1A,
        /// <summary>
        /// The TMDS selections come in groups of three per port (Rx1, Rx2, Tx1, Tx2) and cover 0x1B
        /// through 0x26.
        /// </summary>
        tmds_mn_filt_testbus_Rx1 = 0x1B,
        tmds_fifo_loop_testbus_Rx1 = 0x1C,
        tmds_fo_filt_testbus_Rx1 = 0x1D,
        tmds_mn_filt_testbus_Rx2 = 0x1E,
        tmds_fifo_loop_testbus_Rx2 = 0x1F,
        tmds_fo_filt_testbus_Rx2 = 0x20,
        tmds_mn_filt_testbus_Tx1 = 0x21,
        tmds_fifo_loop_testbus_Tx1 = 0x22,
        tmds_fo_filt_testbus_Tx1 = 0x23,
        tmds_mn_filt_testbus_Tx2 = 0x24,
        tmds_fifo_loop_testbus_Tx2 = 0x25,
        tmds_fo_filt_testbus_Tx2 = 0x26,
        eth_tx_tb_sync = 0x27,
        // Segment names are the codes: 11 is the first selection, 25 the PCS interface, which
        // alone carries a PCS configuration (TbaCfgLeaf).
        LinkSegment11 = snk_pcs_pak_buf_Mic0,
        LinkSegment25 = src_pcs_if_mic,
    }
}
