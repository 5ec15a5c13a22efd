/*
 * Test bus selections for the AFE_IF source, coded 0 to 6. TbaSourceAfeDefault is an alias of the
 * first selection, so casting 0 yields that value.
 */
namespace ValUE.Business.Hif
{
    public enum TestBusForTbaSourceAfe : byte
    {
        PI_AGC_rcv_TBUS = 0x0,
        RCV_DATA_adc_TBUS = 0x1,
        DATA_even_symb_rcv_TBUS = 0x2,
        DATA_odd_symb_rcv_TBUS = 0x3,
        Calibration_and_Config_sys_TBUS = 0x4,
        DATA_even_symb_trn_TBUS = 0x5,
        DATA_odd_symb_trn_TBUS = 0x6,
        // The selection a new AFE_IF source starts on.
        TbaSourceAfeDefault = PI_AGC_rcv_TBUS,
    }
}
