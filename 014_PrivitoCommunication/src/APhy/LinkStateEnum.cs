namespace Privito.Communication.APhy;

/// <summary>
/// The comment on SLEEP is the native library's; the MAX entry only bounds the range.
/// </summary>
public enum LinkStateEnum : byte
{
    LINK_STATE_UNKNOWN_ERROR,
    LINK_STATE_POWER_UP,
    LINK_STATE_START_UP,
    LINK_STATE_SLEEP,  /* Not supported. In this version link_state will never be SLEEP */
    LINK_STATE_NORMAL,
    LINK_STATE_SHUTDOWN,
    LINK_STATE_RESERVED,
    LINK_STATE_TEST,
    LINK_STATE_MAX
}
