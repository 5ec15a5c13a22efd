/*
 * Soft link reset modes, cold or warm; MAX marks the count.
 */
namespace Privito.Communication.APhy
{
    public enum APhyLinkResetModeEnum : byte
    {
        APHY_LINK_SOFT_COLD_RESET_MODE = 0,
        APHY_LINK_SOFT_WARM_RESET_MODE = 1,
        MAX_APHY_LINK_RESET_MODE = 2,
    }
}
