/*
 * Translates the HDCP type configuration between its enum and a wire byte in both directions, and
 * gives display names. The byte codes start at 0x04 rather than zero: 0x04 is NoOperation, 0x05
 * HDCP 1.4 only, 0x06 HDCP 2.2 only and 0x07 block HDCP traffic. FromByte and ToByte are inverses
 * for these four members. All three methods throw InvalidOperationException outside that set, so a
 * byte of 0x00 or 0x08 fails to decode.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdcpTypeConfiguredExtesions
    {
        /// <summary>
        /// This has no this parameter, so it is called on the class, as in
        /// HdcpTypeConfiguredExtesions.FromByte(b), not on a value.
        /// </summary>
        public static HdcpTypeConfigured FromByte(byte data)
        {
            switch (data)
            {
                case 0x04:
                    return HdcpTypeConfigured.NoOperation;

                case 0x05:
                    return HdcpTypeConfigured.Hdcp14Only;

                case 0x06:
                    return HdcpTypeConfigured.Hdcp22Only;

                case 0x07:
                    return HdcpTypeConfigured.BlockHdcpTraffic;

                default:
                    throw new InvalidOperationException($"HDCP Type Configured: Value 0x{data:X2} is not supported");
            }
        }

        public static byte ToByte(this HdcpTypeConfigured data)
        {
            switch (data)
            {
                case HdcpTypeConfigured.NoOperation:
                    return 0x04;

                case HdcpTypeConfigured.Hdcp14Only:
                    return 0x05;

                case HdcpTypeConfigured.Hdcp22Only:
                    return 0x06;

                case HdcpTypeConfigured.BlockHdcpTraffic:
                    return 0x07;

                default:
                    throw new InvalidOperationException($"HDCP Type Configured: Value 0x{data:X2} is not supported");
            }
        }

        /// <summary>
        /// Unlike the other HDCP display helpers, an unknown member here throws instead of
        /// returning an empty string.
        /// </summary>
        public static string GetDysplayName(this HdcpTypeConfigured hdcpType)
        {
            switch (hdcpType)
            {
                case HdcpTypeConfigured.NoOperation:
                    return "No Operation";
                case HdcpTypeConfigured.Hdcp14Only:
                    return "HDCP 1.4 Only";
                case HdcpTypeConfigured.Hdcp22Only:
                    return "HDCP 2.2 Only";
                case HdcpTypeConfigured.BlockHdcpTraffic:
                    return "Block HDCP Traffic";
                default:
                    throw new InvalidOperationException($"HDCP Type Configured: {hdcpType} is not supported");
            }
        }
    }
}
