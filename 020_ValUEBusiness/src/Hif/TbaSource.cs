/*
 * Byte codes selecting the TBA source. The members after Ethernet are alternative names that share
 * the values of the first four.
 */
namespace ValUE.Business.Hif
{
    public enum TbaSource : byte
    {
        DSP_RX = 0x0,
        DSP_TX = 0x1,
        AFE_IF = 0x2,
        VL_SOC = 0x3,
        Link = 0x4,
        Ethernet = 0x5,
        TbaSourceDspRx = DSP_RX,
        TbaSourceDspTx = DSP_TX,
        TbaSourceAfe = AFE_IF,
        VlSoc = VL_SOC,
    }
}
