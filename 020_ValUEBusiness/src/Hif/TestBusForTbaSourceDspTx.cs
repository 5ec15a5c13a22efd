namespace ValUE.Business.Hif
{
    /// <summary>
    /// Selections for the DSP_TX source; code 6 is not defined.
    /// </summary>
    public enum TestBusForTbaSourceDspTx : byte
    {
        Tx_pcs_test_bus = 0x0,
        Tx_data_LSB = 0x1,
        Tx_data_MSB = 0x2,
        Tx_Inband_shaping = 0x3,
        Tx_link_tokens = 0x4,
        Tx_jitterCounter = 0x5,
        Tx_PTI_TestBus = 0x7,
        // The selection a new DSP_TX source starts on.
        TbaSourceDspTxDefault = Tx_pcs_test_bus
    }
}
