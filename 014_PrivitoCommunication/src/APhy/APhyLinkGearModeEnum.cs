namespace Privito.Communication.APhy
{
    /// <summary>
    /// MAX_ is a count sentinel, not a mode.
    /// </summary>
    public enum APhyLinkGearModeEnum : byte
    {
        APHY_LINK_GEAR_G1_MODE = 0,
        APHY_LINK_GEAR_G2_MODE = 1,
        APHY_LINK_GEAR_G2U_MODE = 2,
        APHY_LINK_GEAR_G3_MODE = 3,
        APHY_LINK_GEAR_G1U_MODE = 4,
        APHY_LINK_GEAR_G1_PAM2_MODE = 5,
        MAX_APHY_LINK_GEAR_MODE = 6,

        // Other spellings used by Privito.Discovering.
        GEAR0_MODE = APHY_LINK_GEAR_G1_MODE,
        GEAR1_MODE = APHY_LINK_GEAR_G2_MODE,
        GEAR2_MODE = APHY_LINK_GEAR_G2U_MODE,
        GEAR3_MODE = APHY_LINK_GEAR_G3_MODE,

        // ValUE's strap override choices, in the same order.
        Gear1 = GEAR0_MODE,
        Gear2 = GEAR1_MODE,
        Gear3 = GEAR2_MODE,
        Gear4 = GEAR3_MODE,

        // ValUE's BIST calculator names them by line code: gears 1 and 2 are NRZ, gear 3 PAM.
        GEAR_MODE_NRZ1 = APHY_LINK_GEAR_G1_MODE,
        GEAR_MODE_NRZ2 = APHY_LINK_GEAR_G2_MODE,
        GEAR_MODE_PAM3 = APHY_LINK_GEAR_G3_MODE,
        GEAR_MODE_MR = 7,
        GEAR_MODE_PAM2 = 8,
    }
}
