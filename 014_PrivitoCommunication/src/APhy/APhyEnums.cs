using System;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Mirrors C-SDK parse_status_t — carries [Flags] in C-SDK
    /// but in practice only one status is returned at a time.
    /// </summary>
    [Flags]
    public enum ParseStatusEnum : byte
    {
        /// <summary>
        /// Values are sequential codes, not distinct bits, so compare with equality; HasFlag on a
        /// nonzero member would also match other codes sharing its bits (e.g. 0x03 contains 0x01
        /// and 0x02).
        /// </summary>
        PARSE_MSG_STATUS_SUCCESS                     = 0x00,
        PARSE_MSG_STATUS_INCORRECT_MSG_TYPE          = 0x01,
        PARSE_MSG_STATUS_INCORRECT_COMMAND_HEADER_SIZE = 0x02,
        PARSE_MSG_STATUS_INCORRECT_EVENT_HEADER_SIZE = 0x03,
        PARSE_MSG_STATUS_ERROR_PARSING_COMMAND_HEADER = 0x04,
        PARSE_MSG_STATUS_ERROR_PARSING_EVENT_HEADER  = 0x05,
        PARSE_MSG_STATUS_ERROR_PARSING_COMMAND_PAYLOAD = 0x06,
        PARSE_MSG_STATUS_ERROR_PARSING_EVENT_PAYLOAD = 0x07,
        PARSE_MSG_STATUS_INSUFFICIENT_OUT_SIZE       = 0x08,
        PARSE_MSG_STATUS_UNKNOWN_ERROR               = 0x09,
    }

    public enum PortCodingEnum : byte
    {
        /// <summary>
        /// Byte-sized so it packs into one byte when passed to native code; 0 is NRZ, so a
        /// zero-initialized value selects NRZ.
        /// </summary>
        PORT_CODING_NRZ  = 0x00,
        PORT_CODING_PAM4 = 0x01,
    }

    /// Matches C-SDK va70xx_event_type_t
    [Flags]
    public enum Va70xxEventBitmaskEnum : byte
    {
        /// <summary>
        /// Each member is one bit, so several event types can be combined in one mask; bit 0x01 has
        /// no member here.
        /// </summary>
        VA70XX_EVENT_BITMASK_APP_ERROR           = 0x02,
        VA70XX_EVENT_BITMASK_NOTIFICATION_RECV   = 0x04,
        VA70XX_EVENT_BITMASK_FUSA_HW_EVT         = 0x08,
        VA70XX_EVENT_BITMASK_FUSA_SW_EVT         = 0x10,
        VA70XX_EVENT_BITMASK_TX_FIFO_DATA        = 0x20,
        VA70XX_EVENT_BITMASK_CTRL_UNREGISTERED   = 0x40,

        // Bits of the registered link events word (GetRegisteredEventsCommand), a word of its own.
        VA70XX_EVENTS_LL_POLICE_LOST_BIT = 0x01,
        VA70XX_EVENTS_LL_CRC_ERROR_BIT = 0x02,
        VA70XX_EVENTS_LL_GLOBAL_ERROR_BIT = 0x04,
        VA70XX_EVENTS_DEVICE_IS_LOST_BIT = 0x08,
        VA70XX_EVENTS_DOWNSTREAM_ERROR_BIT = 0x10,
        VA70XX_EVENTS_FREQ_DEV_THRESHOLD_CROSSED_BIT = 0x20,
    }

    /// Matches C-SDK va70xx_event_type_t
    public enum Va70xxEventEnum : byte
    {
        /// <summary>
        /// These are ordinal event codes that start at 1; the bitmask member for code N is 1
        /// &lt;&lt; N, e.g. NOTIFICATION_RECV 2 maps to 0x04.
        /// </summary>
        VA70XX_EVENT_APP_ERROR           = 0x01,
        VA70XX_EVENT_NOTIFICATION_RECV   = 0x02,
        VA70XX_EVENT_FUSA_HW_EVT         = 0x03,
        VA70XX_EVENT_FUSA_SW_EVT         = 0x04,
        VA70XX_EVENT_TX_FIFO_DATA        = 0x05,
        VA70XX_EVENT_CTRL_UNREGISTERED   = 0x06,
        /// <summary>
        /// Count sentinel, one past the last real event; not an event to register or handle.
        /// </summary>
        VA70XX_EVENT_MAX                 = 0x07,

        // Other spellings and the link events used by Privito.Discovering.
        Notification = VA70XX_EVENT_NOTIFICATION_RECV,
        HwEvent = VA70XX_EVENT_FUSA_HW_EVT,
        SwEvent = VA70XX_EVENT_FUSA_SW_EVT,
        Fifo = VA70XX_EVENT_TX_FIFO_DATA,
        VA70XX_EVENTS_LL_POLICE_LOST = 0x08,
        VA70XX_EVENTS_LL_CRC_ERROR = 0x09,
        VA70XX_EVENTS_LL_GLOBAL_ERROR = 0x0A,
        VA70XX_EVENTS_DEVICE_IS_LOST = 0x0B,
        VA70XX_EVENTS_DOWNSTREAM_ERROR = 0x0C,
        VA70XX_EVENTS_FREQ_DEV_THRESHOLD_CROSSED = 0x0D,

        // Spellings of ValUE's event handling: an app error carries its severity, and a
        // controller that is unregistered was lost with its device's reset.
        VA70xx_EVENT_EXCEPTION = VA70XX_EVENT_APP_ERROR,
        VA70xx_EVENT_NOTIFICATION = VA70XX_EVENT_NOTIFICATION_RECV,
        VA70xx_EVENT_RESET = VA70XX_EVENT_CTRL_UNREGISTERED,
    }
}
