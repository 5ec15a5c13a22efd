/*
 * Converts between the actual HDCP protocol type enum, its display text and its one-byte code,
 * covering NONE, 22T, 14H and 22H. DisplayingName never throws. FromByte accepts only the four
 * known codes and throws on anything else.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdcpActualProtocolTypeExtension
    {
        public static string DisplayingName(this HdcpActualProtocolType type)
        {
            switch (type)
            {
                case HdcpActualProtocolType.HDCP_TYPE_NONE:
                    return "HDCP Type None";
                case HdcpActualProtocolType.HDCP_TYPE_22T:
                    return "HDCP Type 22T";
                case HdcpActualProtocolType.HDCP_TYPE_14H:
                    return "HDCP Type 14H";
                case HdcpActualProtocolType.HDCP_TYPE_22H:
                    return "HDCP Type 22H";
            }
            // A value outside the four named members, such as a number cast to the enum, displays
            // as an empty string instead of throwing.
            return string.Empty;
        }

        /// <summary>
        /// Codes are the enum's own values 0 to 3; any code above 3 throws.
        /// </summary>
        public static HdcpActualProtocolType FromByte(byte code)
        {
            switch (code)
            {
                case 0:
                    return HdcpActualProtocolType.HDCP_TYPE_NONE;
                case 1:
                    return HdcpActualProtocolType.HDCP_TYPE_22T;
                case 2:
                    return HdcpActualProtocolType.HDCP_TYPE_14H;
                case 3:
                    return HdcpActualProtocolType.HDCP_TYPE_22H;
                default:
                    // This throws a plain System.Exception, so a caller has to catch Exception
                    // itself to handle an unknown code.
                    throw new Exception($"HDCP Protocol Type with code {code} is not supported");
            }
        }
    }
}
