/*
 * Byte indexes of I2C timing values, 0 to 8; I2C_SPEC_MAX_NUM is 9, their count.
 */
namespace Privito.Communication.APhy;

public enum I2cSpecTimeValuesEnum : byte
{
    I2C_SPEC_TLOW,
    I2C_SPEC_THIGH,
    I2C_SPEC_TSU_STO,
    I2C_SPEC_TBUF,
    I2C_SPEC_THD_STA,
    I2C_SPEC_TSU_STA,
    I2C_SPEC_TSU_DAT,
    I2C_SPEC_THD_DAT,
    I2C_SPEC_TSC,
    I2C_SPEC_MAX_NUM
}
