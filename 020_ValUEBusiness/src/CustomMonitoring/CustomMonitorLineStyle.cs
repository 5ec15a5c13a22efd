/*
 * Line styles a custom monitor plot line can use.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum CustomMonitorLineStyle
    {
        Solid,
        Dash,
        Dot
    }
}
