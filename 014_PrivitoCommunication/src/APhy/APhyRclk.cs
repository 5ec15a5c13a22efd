using System;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Single-bit values, so several notifications can arrive OR-ed in one byte and each must be
    /// tested with a mask.
    /// </summary>
    [Flags]
    public enum Rclk7031NotificationBitmaskEnum : byte
    {
        /// <summary> MN bits all zero </summary>
        RCLK_BITMASK_MN_ZERO        = 0x01,
        /// <summary> MN bits change detected </summary>
        RCLK_BITMASK_MN_CHANGE      = 0x02,
        /// <summary> MN bits got stable(Steady) </summary>
        RCLK_BITMASK_MN_STEADY      = 0x04,
        /// <summary> Read from FIFO (programmable threshold exceeded) </summary>
        RCLK_BITMASK_READ_FIFO      = 0x08,
        /// <summary> Clock PHY_CFG packet from host is valid for calculation </summary>
        RCLK_BITMASK_CLOCK_TYPE_VALID = 0x10,
        /// <summary> Incorrect PHY_CFG packet with incorrect destination and PHY type </summary>
        RCLK_BITMASK_MIS_CLK_PKT_EVT = 0x20,
        /// <summary> Packet parse error </summary>
        RCLK_BITMASK_PKT_PARSE_ERROR = 0x40,
        /// <summary> PLL lock fail </summary>
        RCLK_BITMASK_PLL_LOCK_FAIL  = 0x80,
        /// <summary> The recovered clock lost its frequency lock (ValUE's name) </summary>
        RCLK_FREQUENCY_UNLOCKED     = RCLK_BITMASK_PLL_LOCK_FAIL,
    }

    /// <summary>
    /// Only the two low bits are defined; the other six bits of the byte carry no meaning here.
    /// </summary>
    [Flags]
    public enum Rclk7044NotificationBitmaskEnum : byte
    {
        /// <summary> Valid PHY_CFG packet comes and session window ends </summary>
        RCLK_BITMASK_VALIDOWN_INTR  = 0x01,
        /// <summary> Packet overflow </summary>
        RCLK_BITMASK_PKT_OF_INTR    = 0x02,
    }
}
