/*
 * Maps each HdcpInstanceNumber to a one-byte code and to long and short display names. Codes run
 * 0x00 to 0x07 in the order HDMI RX, HDMI TX, DHDI 0, DHDI 1, each as a slave-then-master pair, so
 * a low bit of 1 means master. ToByte throws for unknown values, whereas both name methods return
 * an empty string.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdcpInstanceNumberExtension
    {
        /// <summary>
        /// Codes 0x00 and 0x03 equal the two bytes that HdcpEngineType.Serialize emits for HDMI-in
        /// slave and HDMI-out master.
        /// </summary>
        public static byte ToByte(this HdcpInstanceNumber hdcpInstance)
        {
            switch (hdcpInstance)
            {
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_RX:
                    return 0x00;
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_TX:
                    return 0x01;
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_RX:
                    return 0x02;
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_TX:
                    return 0x03;
                case HdcpInstanceNumber.Dhdi_0_Hdcp_SLAVE:
                    return 0x04;
                case HdcpInstanceNumber.Dhdi_0_Hdcp_MASTER:
                    return 0x05;
                case HdcpInstanceNumber.Dhdi_1_Hdcp_SLAVE:
                    return 0x06;
                case HdcpInstanceNumber.Dhdi_1_Hdcp_MASTER:
                    return 0x07;
                default:
                    throw new InvalidOperationException(string.Format("Hdcp Instance with code 0x{0} is not supported", hdcpInstance));
            }
        }

        /// <summary>
        /// An Hdcp_RX suffix reads as HDCP Slave and Hdcp_TX as HDCP Master, while Hdmi_RX and
        /// Hdmi_TX read as HDMI In and HDMI Out. For example, Hdmi_TX_Hdcp_RX gives HDMI Out HDCP
        /// Slave.
        /// </summary>
        public static string DisplayingName(this HdcpInstanceNumber hdcpInstance)
        {
            switch (hdcpInstance)
            {
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_RX:
                    return "HDMI In HDCP Slave";
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_TX:
                    return "HDMI In HDCP Master";
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_RX:
                    return "HDMI Out HDCP Slave";
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_TX:
                    return "HDMI Out HDCP Master";
                case HdcpInstanceNumber.Dhdi_0_Hdcp_SLAVE:
                    return "DHDI 0 HDCP Slave";
                case HdcpInstanceNumber.Dhdi_0_Hdcp_MASTER:
                    return "DHDI 0 HDCP Master";
                case HdcpInstanceNumber.Dhdi_1_Hdcp_SLAVE:
                    return "DHDI 1 HDCP Slave";
                case HdcpInstanceNumber.Dhdi_1_Hdcp_MASTER:
                    return "DHDI 1 HDCP Master";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Short names drop the In/Out direction, so Hdmi_RX_Hdcp_RX and Hdmi_TX_Hdcp_RX both read
        /// HDMI Slave and cannot tell the two HDMI ports apart. DHDI names keep their index.
        /// </summary>
        public static string ShortDisplayingName(this HdcpInstanceNumber hdcpInstance)
        {
            switch (hdcpInstance)
            {
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_RX:
                    return "HDMI Slave";
                case HdcpInstanceNumber.Hdmi_RX_Hdcp_TX:
                    return "HDMI Master";
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_RX:
                    return "HDMI Slave";
                case HdcpInstanceNumber.Hdmi_TX_Hdcp_TX:
                    return "HDMI Master";
                case HdcpInstanceNumber.Dhdi_0_Hdcp_SLAVE:
                    return "DHDI 0 Slave";
                case HdcpInstanceNumber.Dhdi_0_Hdcp_MASTER:
                    return "DHDI 0 Master";
                case HdcpInstanceNumber.Dhdi_1_Hdcp_SLAVE:
                    return "DHDI 1 Slave";
                case HdcpInstanceNumber.Dhdi_1_Hdcp_MASTER:
                    return "DHDI 1 Master";
                default:
                    return string.Empty;
            }
        }
    }
}
