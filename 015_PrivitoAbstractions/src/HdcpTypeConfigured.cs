/*
 * Configured handling; NoOperation is zero, the default value.
 */
namespace Privito.Abstractions
{
    public enum HdcpTypeConfigured
    {
        NoOperation,
        Hdcp14Only,
        Hdcp22Only,
        BlockHdcpTraffic
    }
}
