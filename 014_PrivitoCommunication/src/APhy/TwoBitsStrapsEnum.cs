/*
 * Byte codes 0 to 3 whose names spell the two strap bits in binary.
 */
namespace Privito.Communication.APhy;

public enum TwoBitsStrapsEnum : byte
{
    STRAPS_00,
    STRAPS_01,
    STRAPS_10,
    STRAPS_11
}
