/*
 * Kinds of source a custom monitor item reads its value from.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum CustomMonitorTargetType
    {
        Leaf,
        Reg,
        APhyCommand,
        Reader
    }
}
