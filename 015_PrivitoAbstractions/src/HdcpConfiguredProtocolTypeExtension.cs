/*
 * Gives display text for the configured HDCP protocol type and decodes it from a byte. Here code 2
 * is MAX 22H and code 3 is MAX 14H, the reverse of the actual-type mapping, where 2 is 14H and 3
 * is 22H.
 */
using System;

namespace Privito.Abstractions
{
    public static class HdcpConfiguredProtocolTypeExtension
    {
        public static string DisplayingName(this HdcpConfiguredProtocolType type)
        {
            switch (type)
            {
                case HdcpConfiguredProtocolType.HDCP_CLEAR:
                    return "HDCP Clear";
                case HdcpConfiguredProtocolType.HDCP_22T:
                    return "HDCP 22T";
                case HdcpConfiguredProtocolType.HDCP_MAX_22H:
                    return "HDCP MAX 22H";
                case HdcpConfiguredProtocolType.HDCP_MAX_14H:
                    return "HDCP MAX 14H";
            }
            // An unnamed value displays as an empty string rather than throwing.
            return string.Empty;
        }
        public static HdcpConfiguredProtocolType FromByte(byte code)
        {
            switch (code)
            {
                case 0:
                    return HdcpConfiguredProtocolType.HDCP_CLEAR;
                case 1:
                    return HdcpConfiguredProtocolType.HDCP_22T;
                case 2:
                    return HdcpConfiguredProtocolType.HDCP_MAX_22H;
                case 3:
                    return HdcpConfiguredProtocolType.HDCP_MAX_14H;
                default:
                    // This throws a plain System.Exception whose message is the same as the
                    // actual-type decoder's, so the message alone does not show which decoder
                    // rejected the code.
                    throw new Exception($"HDCP Protocol Type with code {code} is not supported");
            }
        }
    }
}
