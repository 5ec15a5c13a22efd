/*
 * Mode codes where LPPF1 jumps to 4, leaving 2 and 3 unnamed.
 */
namespace Privito.Discovering.Hif1;

public enum AyalonModeCapabilities : byte
{
    Bypass,
    Fallback,
    LPPF1 = 4,
    LPPF2,
    LongReach,
    HDBaseT,
    Disconnect,
}
