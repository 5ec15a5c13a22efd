/*
 * Byte-sized protocol reported as in use, with fixed explicit values zero to three.
 */
namespace Privito.Abstractions
{
    public enum HdcpActualProtocolType : byte
    {
        HDCP_TYPE_NONE = 0,
        HDCP_TYPE_22T = 1,
        HDCP_TYPE_14H = 2,
        HDCP_TYPE_22H = 3
    }
}
