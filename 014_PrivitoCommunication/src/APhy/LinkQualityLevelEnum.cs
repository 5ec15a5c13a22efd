/*
 * Byte quality levels ordered from NO as 0 to EXCELLENT as 5; LINK_QUALITY_MAX is 6, and the three
 * later names all equal 0.
 */
namespace Privito.Communication.APhy;

public enum LinkQualityLevelEnum : byte
{
    LINK_QUALITY_NO,
    LINK_QUALITY_BAD,
    LINK_QUALITY_MARGINAL_BAD,
    LINK_QUALITY_MARGINAL_GOOD,
    LINK_QUALITY_GOOD,
    LINK_QUALITY_EXCELLENT,
    LINK_QUALITY_MAX,

    // Other spellings used by Privito.Discovering.
    PhyLinkLossOfLock = LINK_QUALITY_NO,
    Level0 = LINK_QUALITY_NO,
    LinkDown = LINK_QUALITY_NO,
}
