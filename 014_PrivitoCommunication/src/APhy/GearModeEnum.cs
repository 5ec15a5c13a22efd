/*
 * Byte gear codes in declaration order, so G1_NRZ is 4, not 0.
 */
namespace Privito.Communication.APhy;

public enum GearModeEnum : byte
{
    G1_PAM4,
    G2_NRZ,
    G2_PAM4,
    G3_PAM4,
    G1_NRZ,
    G1_PAM2,
    GE3_PAM4,
    GE2_PAM4,
    GX_RES,
}
