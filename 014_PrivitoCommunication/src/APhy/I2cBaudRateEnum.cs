/*
 * Byte baud-rate codes 0 to 2; I2C_BAUD_RATE_NUM is 3, their count.
 */
namespace Privito.Communication.APhy;

public enum I2cBaudRateEnum : byte
{
    I2C_BAUD_RATE_STANDARD,
    I2C_BAUD_RATE_FAST,
    I2C_BAUD_RATE_ULTRA_FAST,
    I2C_BAUD_RATE_NUM
}
