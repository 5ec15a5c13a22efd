/*
 * Byte-sized instance index from zero to seven, with a second spelling declared for each of the
 * eight values.
 */
namespace Privito.Abstractions
{
    public enum HdcpInstanceNumber : byte
    {
        Hdmi_RX_Hdcp_RX = 0,
        Hdmi_RX_Hdcp_TX = 1,
        Hdmi_TX_Hdcp_RX = 2,
        Hdmi_TX_Hdcp_TX = 3,
        Dhdi_0_Hdcp_SLAVE = 4,
        Dhdi_0_Hdcp_MASTER = 5,
        Dhdi_1_Hdcp_SLAVE = 6,
        Dhdi_1_Hdcp_MASTER = 7,
        /// <summary>
        /// These aliases reuse the numbers above, so ToString on a shared value may return either
        /// spelling; compare values, not names.
        /// </summary>
        HDMI_RxHDCP_Rx = Hdmi_RX_Hdcp_RX,
        HDMI_RxHDCP_Tx = Hdmi_RX_Hdcp_TX,
        HDMI_TxHDCP_Rx = Hdmi_TX_Hdcp_RX,
        HDMI_TxHDCP_Tx = Hdmi_TX_Hdcp_TX,
        DHDI0_Hdcp_Slave = Dhdi_0_Hdcp_SLAVE,
        DHDI0_Hdcp_Master = Dhdi_0_Hdcp_MASTER,
        DHDI1_Hdcp_Slave = Dhdi_1_Hdcp_SLAVE,
        DHDI1_Hdcp_Master = Dhdi_1_Hdcp_MASTER,
    }
}
