/*
 * Returns a display label for each of the seven HdcpStatus members listed, such as HDCP Connected
 * for HDCP_CONNECTED. Any other value yields an empty string instead of throwing, unlike the
 * Hdcp1422 status converters.
 */
namespace Privito.Abstractions
{
    public static class HdcpStatusExtension
    {
        public static string DisplayingName(this HdcpStatus status)
        {
            switch (status)
            {
                case HdcpStatus.HDCP_UNDEFINED:
                    return "HDCP Undefined";
                case HdcpStatus.HDCP_DISCONNECTED:
                    return "HDCP Disconnected";
                case HdcpStatus.HDCP_CONNECTED:
                    return "HDCP Connected";
                case HdcpStatus.HDCP_AUTHENTICATION_PROCESS:
                    return "HDCP Authentication Process";
                case HdcpStatus.HDCP_AUTHENTICATED:
                    return "HDCP Autenticated";
                case HdcpStatus.HDCP_UNAUTHENTICATED:
                    return "HDCP Unautenticated";
                case HdcpStatus.HDCP_FAILED:
                    return "HDCP Failed";
                // Callers get no signal for an unknown status beyond the empty label.
                default:
                    return string.Empty;
            }
        }
    }
}
