/*
 * Explicit codes zero to nine; LinkNotEstablished is nine, so a default zero value reads as
 * Gbps1_3PerGbps1_3, not as no link.
 */
namespace Privito.Abstractions
{
    public enum LinkSpeedMode
    {
        Gbps1_3PerGbps1_3 = 0,
        Gbps1_33PerGbps1_33 = 1,
        Gbps2PerGbps2 = 2,
        Gbps4PerGbps4 = 3,
        Gbps6PerGbps6 = 4,
        Gbps4PerGbps0_5 = 5,
        Gbps0_5PerGbps4 = 6,
        Gbps6PerGbps1 = 7,
        Gbps1PerGbps6 = 8,
        LinkNotEstablished = 9
    }
}
