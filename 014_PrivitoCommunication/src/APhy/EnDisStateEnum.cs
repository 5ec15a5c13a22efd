/*
 * Byte on/off state: 0 disables and 1 enables; the six later names only alias these two values.
 */
namespace Privito.Communication.APhy;

public enum EnDisStateEnum : byte
{
    STATE_DISABLE = 0,
    STATE_ENABLE,

    // Other spellings used by Privito.Discovering.
    DISABLE = STATE_DISABLE,
    Disable = STATE_DISABLE,
    disable = STATE_DISABLE,
    ENABLE = STATE_ENABLE,
    Enable = STATE_ENABLE,
    enable = STATE_ENABLE,
}
