/*
 * Two address sources; Manual and Default are aliases of DeviceTree.
 */
namespace ValUE.Common.Settings
{
    public enum APhyAcmpAddressSource
    {
        DeviceTree,
        Custom,
        Manual = DeviceTree,
        Default = DeviceTree,
    }
}
