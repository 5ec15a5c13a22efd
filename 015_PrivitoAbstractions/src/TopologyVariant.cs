/*
 * Variants by position, None zero through D fourteen, with no aliases; Unknown at eight sits
 * mid-list, so value order carries no ranking.
 */
namespace Privito.Abstractions
{
    public enum TopologyVariant
    {
        None,
        Standalone,
        PointToPoint,
        McdStandalone,
        McdPointToPoint,
        DaisyChain,
        SimpleDaisyChain,
        AddDropChain,
        Unknown,
        A,
        A1,
        A3,
        B,
        C,
        D,
    }
}
