/*
 * Int detection codes 0 to 5 in declaration order; each later name is an alias that converts to
 * and compares equal with its original.
 */
namespace Privito.Communication.APhy;

public enum DetectionTypeEnum
{
    DETECT_TYPE_HIGH_Z,
    DETECT_TYPE_LOW_Z,
    DETECT_TYPE_OPEN,
    DETECT_TYPE_SHORT,
    DETECT_TERM50,
    DETECT_NA,

    // Other spellings used by Privito.Discovering.
    HighImpedance = DETECT_TYPE_HIGH_Z,
    LowImpedance = DETECT_TYPE_LOW_Z,
    OpenCircuit = DETECT_TYPE_OPEN,
    ShortCircuit = DETECT_TYPE_SHORT,
    PresentButInvalid = DETECT_TERM50,
    Undefined = DETECT_NA,
}
