namespace Privito.Communication.APhy;

/// <summary>
/// Values start at 1, so zero is not a valid mode; BIST_MODE_MAX is a bound, not a mode.
/// </summary>
public enum BistModeEnum : byte
{
    BIST_MODE_BASIC = 1,
    BIST_MODE_EXTENDED = 2, /* Not fully supported in A-PHY SDK yet */
    BIST_MODE_MAX
}
