/*
 * Byte-sized state codes zero through eight, followed by aliases for five of them.
 */
namespace Privito.Abstractions
{
    public enum HdcpStatus : byte
    {
        HDCP_UNDEFINED = 0,
        HDCP_DISCONNECTED = 1,
        HDCP_CONNECTED = 2,
        HDCP_AUTHENTICATION_PROCESS = 3,
        HDCP_AUTHENTICATED = 4,
        HDCP_UNAUTHENTICATED = 5,
        HDCP_FAILED = 6,
        NotSupported = 7,
        Repeater = 8,
        /// <summary>
        /// Aliases repeat existing numbers, for example Disconnected is 1 and LinkIntegrityFail is
        /// 6, so parsing either spelling gives the same value.
        /// </summary>
        Disconnected = HDCP_DISCONNECTED,
        Authenticating = HDCP_AUTHENTICATION_PROCESS,
        Authenticated = HDCP_AUTHENTICATED,
        Unauthenticated = HDCP_UNAUTHENTICATED,
        LinkIntegrityFail = HDCP_FAILED,
    }
}
