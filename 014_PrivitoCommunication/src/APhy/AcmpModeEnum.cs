/*
 * Byte mode codes in declaration order: ACMP_M2 is 0, ACMP_UNKNOWN is 1.
 */
namespace Privito.Communication.APhy;

public enum AcmpModeEnum : byte
{
    ACMP_M2,
    ACMP_UNKNOWN
}
