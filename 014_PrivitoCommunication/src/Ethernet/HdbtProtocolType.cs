/*
 * Ushort protocol ids for VCP and BEACON, adjacent values 0xE01 and 0xE02.
 */
namespace Privito.Communication.Ethernet;

public enum HdbtProtocolType : ushort
{
    VCP = 0xE01, // 3585
    BEACON = 0xE02, // 3586
}
