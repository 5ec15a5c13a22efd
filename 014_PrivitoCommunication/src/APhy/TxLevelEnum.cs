/*
 * Byte transmit level codes: DIFF is 0, COAX is 1.
 */
namespace Privito.Communication.APhy;

public enum TxLevelEnum : byte
{
    DIFF = 0,
    COAX
}
