namespace Privito.Communication.APhy;

/// <summary>
/// The interface must match the chip family named on each value.
/// </summary>
public enum FifoIfEnum : byte
{
    FIFO_IF_SPI = 0,    /* SPI is supported for VA7042/VA7042A */
    FIFO_IF_I2C = 1,     /* I2C is supported for VA7031/VA7021/VA7044 */

    // Other spellings used by Privito.Discovering.
    SPI = FIFO_IF_SPI,
    I2C = FIFO_IF_I2C,
}
