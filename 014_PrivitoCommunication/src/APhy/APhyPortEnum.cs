/*
 * Four APHY port numbers, 0 to 3, with APHY_PORT_MAX as the count. The extra names share values
 * with those four, so each port has several spellings that compare equal.
 */
namespace Privito.Communication.APhy
{
    public enum APhyPortEnum : byte
    {
        APHY_PORT_0 = 0,
        APHY_PORT_1 = 1,
        APHY_PORT_2 = 2,
        APHY_PORT_3 = 3,
        APHY_PORT_MAX = 4,

        // Other spellings used by Privito.Discovering.
        Port0 = APHY_PORT_0,
        Port1 = APHY_PORT_1,
        Port2 = APHY_PORT_2,
        Port3 = APHY_PORT_3,
        EA_APHY_PORT = APHY_PORT_0,
        EB_APHY_PORT = APHY_PORT_1,
        WA_APHY_PORT = APHY_PORT_2,
        WB_APHY_PORT = APHY_PORT_3,
        Port_0 = APHY_PORT_0,
        Port_1 = APHY_PORT_1,
        Port_2 = APHY_PORT_2,
        Port_3 = APHY_PORT_3,
    }
}
