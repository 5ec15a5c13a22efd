namespace Privito.Abstractions
{
    /// <summary>
    /// Values 2 and 3 are 22H and 14H here, the reverse of HdcpActualProtocolType, so a numeric
    /// cast between them swaps those two.
    /// </summary>
    public enum HdcpConfiguredProtocolType : byte
    {
        HDCP_CLEAR = 0,
        HDCP_22T = 1,
        HDCP_MAX_22H = 2,
        HDCP_MAX_14H = 3
    }
}
