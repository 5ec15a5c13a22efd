/*
 * Int selector between two register spaces: ACMD is 0, RIF is 1.
 */
namespace Privito.Communication.Acmp;

public enum AcmpRegSpaceEnum
{
    ACMP_REG_SPACE_ACMD,
    ACMP_REG_SPACE_RIF,
}
