/*
 * Stored as ushort to match the 16-bit EtherType field width.
 */
namespace Privito.Communication.Ethernet;

public enum EthFrameType : ushort
{
    PRIVITO = 0x8938, // 35128
}
