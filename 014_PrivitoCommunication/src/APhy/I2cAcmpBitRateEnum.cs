/*
 * Byte bit-rate codes 0 to 3; I2C_ACMP_BIT_RATE_NUM is 4, their count.
 */
namespace Privito.Communication.APhy;

public enum I2cAcmpBitRateEnum : byte
{
    I2C_ACMP_BIT_RATE_STANDARD,
    I2C_ACMP_BIT_RATE_FAST,
    I2C_ACMP_BIT_RATE_VERY_FAST,
    I2C_ACMP_BIT_RATE_ULTRA_FAST,
    I2C_ACMP_BIT_RATE_NUM
}
