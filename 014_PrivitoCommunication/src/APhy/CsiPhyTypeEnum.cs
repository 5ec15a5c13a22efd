/*
 * Byte PHY type codes 0 and 1; the later names are aliases.
 */
namespace Privito.Communication.APhy;

public enum CsiPhyTypeEnum : byte
{
    CSI_TYPE_DPHY = 0,
    CSI_TYPE_CPHY,

    DPHY = CSI_TYPE_DPHY,
    CPHY = CSI_TYPE_CPHY,
    D_PHY = CSI_TYPE_DPHY,
    C_PHY = CSI_TYPE_CPHY,
}
