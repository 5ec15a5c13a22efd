/*
 * Rates by position, None zero to QuadLinkData thirteen; Unknown (ten) sits among the rates, so
 * value order is not speed order.
 */
namespace Privito.Abstractions
{
    public enum LinkRate
    {
        None,
        Mbps125,
        Mbps250,
        Mbps500,
        Mbps667,
        Mbps750,
        Mbps1000,
        Gbps1_33,
        Gbps1_5,
        Gbps2,
        Unknown,
        DP162,
        DP540,
        QuadLinkData,
    }
}
