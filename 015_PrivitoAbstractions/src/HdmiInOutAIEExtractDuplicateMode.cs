/*
 * Duplication target; NoAction is zero, Both (three) follows the two single targets.
 */
namespace Privito.Abstractions
{
    public enum HdmiInOutAIEExtractDuplicateMode
    {
        NoAction,
        ToI2SOutPin,
        ToI2SInTA,
        Both
    }
}
