/*
 * Single-bit byte flags that name event-healing conditions. [Flags] lets several be OR-ed into one
 * byte, for example 2 | 16 = 18.
 */
using System;

namespace Privito.Communication.APhy
{
    [Flags]
    public enum APhyEventHealingBitmaskEnum : byte
    {
        APHY_RTS_EVENT_HEALING_TX_BUFFER_ADDR_OVERRIDE = 1,
        APHY_RTS_EVENT_HEALING_RX_BUFFER_ERR = 2,
        APHY_RTS_EVENT_HEALING_NO_RX_KA = 4,
        APHY_RTS_EVENT_HEALING_NO_RX_KATX_BUFFER_ORIGINAL_NO_TX = 8,
        APHY_RTS_EVENT_HEALING_RX_FIFO_OVERFLOW = 16,
    }
}
