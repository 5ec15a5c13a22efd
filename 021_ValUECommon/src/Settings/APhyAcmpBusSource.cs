/*
 * Two bus sources; Auto, Common and Default are aliases of All.
 */
namespace ValUE.Common.Settings
{
    public enum APhyAcmpBusSource
    {
        All,
        Custom,
        Auto = All,
        Common = All,
        Default = All,
    }
}
