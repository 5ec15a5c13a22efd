/*
 * HDCP display choice: Default (0) or ShowUpstream (1).
 */
namespace ValUE.Business
{
    public enum HdcpDisplayMode
    {
        Default = 0,
        ShowUpstream = 1
    }
}
