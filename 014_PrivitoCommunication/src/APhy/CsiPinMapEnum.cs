/*
 * Byte codes for pin orders: two D-PHY orders (0 and 1), then six C-PHY orders (2 to 7), so
 * VA70XX_CSI_PIN_MAP_MAX is 8, the count.
 */
namespace Privito.Communication.APhy;

public enum CsiPinMapEnum : byte
{
    VA70XX_CSI_PIN_MAP_DPHY_PN = 0,
    VA70XX_CSI_PIN_MAP_DPHY_NP,
    VA70XX_CSI_PIN_MAP_CPHY_ABC,
    VA70XX_CSI_PIN_MAP_CPHY_CBA,
    VA70XX_CSI_PIN_MAP_CPHY_ACB,
    VA70XX_CSI_PIN_MAP_CPHY_BCA,
    VA70XX_CSI_PIN_MAP_CPHY_BAC,
    VA70XX_CSI_PIN_MAP_CPHY_CAB,
    VA70XX_CSI_PIN_MAP_MAX,

    /// <summary>
    /// The short names repeat the values above, so ToString on such a value may print either
    /// spelling.
    /// </summary>
    DPhyPn = VA70XX_CSI_PIN_MAP_DPHY_PN,
    DPhyNp = VA70XX_CSI_PIN_MAP_DPHY_NP,
    CPhyAbc = VA70XX_CSI_PIN_MAP_CPHY_ABC,
    CPhyCba = VA70XX_CSI_PIN_MAP_CPHY_CBA,
    CPhyAcb = VA70XX_CSI_PIN_MAP_CPHY_ACB,
    CPhyBca = VA70XX_CSI_PIN_MAP_CPHY_BCA,
    CPhyBac = VA70XX_CSI_PIN_MAP_CPHY_BAC,
    CPhyCab = VA70XX_CSI_PIN_MAP_CPHY_CAB,
}
