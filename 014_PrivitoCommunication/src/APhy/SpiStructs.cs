using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>Matches C-SDK SPI output direction</summary>
    public enum SPIOutputDirEnum : byte
    {
        SPI_OUTPUT_DIR_MSG_FIFO  = 0,
        SPI_OUTPUT_DIR_PERIPHERAL = 1,

        // Other spellings used by Privito.Discovering.
        ClockAndDataToFpga = SPI_OUTPUT_DIR_MSG_FIFO,
        ClockAndDataFromFpga = SPI_OUTPUT_DIR_PERIPHERAL,
        REMOTE_TO_MASTER = SPI_OUTPUT_DIR_PERIPHERAL,
    }

    /// <summary>Matches C-SDK SPI word size</summary>
    public enum SPIWordSizeEnum : byte
    {
        /// <summary>
        /// Value is the byte count per word, so 0 is not valid and LAST_EL (5) is a sentinel.
        /// </summary>
        SPI_WORD_SIZE_8_BIT   = 1,
        SPI_WORD_SIZE_16_BIT  = 2,
        SPI_WORD_SIZE_24_BIT  = 3,
        SPI_WORD_SIZE_32_BIT  = 4,
        SPI_WORD_SIZE_LAST_EL = 5,
    }

    /// <summary>Matches C-SDK MAX_NUM_OF_PWM_SIGNALS = 4</summary>
    public enum SocPwmEnum : byte
    {
        VA70XX_SOC_PWM_0       = 0,
        VA70XX_SOC_PWM_1       = 1,
        VA70XX_SOC_PWM_2       = 2,
        VA70XX_SOC_PWM_3       = 3,
        /// <summary>
        /// Count sentinel equal to the number of PWM signals.
        /// </summary>
        MAX_VA70XX_SOC_PWM     = 4
    }

    /// <summary>Matches C-SDK struct va70xx_spi_adapter.
    /// Field order: spi_handle(int) → lib_handle(ptr) → app_lib_handle(ptr) → devId(u8) → echo_read(bool)</summary>
    public struct SpiAdapter
    {
        /// <summary>
        /// No StructLayout attribute, so the default sequential layout applies; padding follows
        /// spiHandle before the pointer on 64-bit.
        /// </summary>
        public int     spiHandle;         //< Bridge SPI backend handle
        public IntPtr  libHandle;         //< Pointer to the library handle
        public IntPtr  appLibHandle;      //< Application-level library handle
        public byte    devId;             //< Device ID
        [MarshalAs(UnmanagedType.I1)]
        public bool    echoRead;          //< Echo read flag
    }

    /// <summary>
    /// va70xx_spi_gpio_group_st.
    /// Matches C-SDK va70xx_spi_gpio_group_st.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct spiGpioGroupSt
    {
        /// <summary>
        /// Inline array of exactly six ints; the managed array must have length 6.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] number;
    }
}
