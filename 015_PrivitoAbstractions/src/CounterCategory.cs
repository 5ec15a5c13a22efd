/*
 * Counter categories as plain enum values; Undefined is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum CounterCategory
    {
        Undefined,
        General,
        Other,
        AppToInternal,
        CSI_ALLCounters,
        CSI_ALLErrorCounters,
        CSI_A2ICounters,
        CSI_A2IErrorCounters,
    }
}
