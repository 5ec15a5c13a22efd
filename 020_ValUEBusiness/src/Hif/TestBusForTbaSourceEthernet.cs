namespace ValUE.Business.Hif
{
    /// <summary>
    /// Selections for the Ethernet source. Codes run from 0 to 0xB with no gaps.
    /// </summary>
    public enum TestBusForTbaSourceEthernet : byte
    {
        unpack_tb_0 = 0x0,
        general_tb = 0x1,
        tx_en_tb = 0x2,
        tx_mii_data_tb = 0x3,
        tx_cont_wr_tb = 0x4,
        tx_cont_rd_tb = 0x5,
        tx_cont_flow_ctrl_tb = 0x6,
        tx_ts_tb = 0x7,
        pause_pkt_tb = 0x8,
        rx_ts_tb = 0x9,
        rx_tb = 0xA,
        rx_pre_ram_tb = 0xB,
        // The first selection, which a new Ethernet source starts on.
        EthernetChannel1 = unpack_tb_0,
    }
}
