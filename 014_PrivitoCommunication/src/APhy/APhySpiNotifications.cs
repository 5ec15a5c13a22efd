using System;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Bits may be combined in one notification byte; 0x08 and above are undefined here.
    /// </summary>
    [Flags]
    public enum SpiNotifyBitmaskEnum : byte
    {
        /// <summary> FIFO->V3Link SPI->va70xx SPI read underflow - SOC didn't provide enough bits (event only) </summary>
        SPI_FIFO_PAPKTPARSE_UNDERRUN = 0x01,
        /// <summary> Parse FIFO V3Link - SPI-VA70xx overflow notification or FIFO Overflow - PA Self </summary>
        SPI_FIFO_PAPKTPARSE_OVFLOW = 0x02,
        /// <summary> SOC->V3Link SPI->va70xx SPI write overflow (interrupt and wake only) </summary>
        SPI_WR_FIFO_OVFLOW = 0x04,
    }

    public enum SpiCsModeEnum : byte
    {
        /// <summary>
        /// Zero is discrete mode, so a default-initialized value selects it.
        /// </summary>
        SPI_CS_MODE_DISCRETE = 0,
        SPI_CS_MODE_ENCODED = 1,

        // cs-modes of the device tree, used by Privito.Discovering.
        ALWAYS_DRIVEN = 2,
        NEGATION_CONTROL = 3,
        Software = 4,
    }
}
