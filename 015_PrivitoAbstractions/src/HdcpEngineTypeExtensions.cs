/*
 * Serializes an HDCP engine choice into its command byte: HDMI-in slave is 0x00 and HDMI-out
 * master is 0x03. Every other engine value throws InvalidOperationException.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdcpEngineTypeExtensions
    {
        public static byte Serialize(this HdcpEngineType hdcpEngine)
        {
            switch (hdcpEngine)
            {
                case HdcpEngineType.HdmiInHdcpSlave:
                    return 0x00;
                case HdcpEngineType.HdmiOutHdcpMaster:
                    return 0x03;
                default:
                    throw new InvalidOperationException(string.Format("HDCP Engine: Value 0x{0:X2} not supported", hdcpEngine));
            }
        }
    }
}
