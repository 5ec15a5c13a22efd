/*
 * Port states as plain enum values; OFF is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum FiberPortStatus
    {
        OFF,
        NoPhase,
        Operational,
        Enabled,
        Disabled,
        GpioBased,
    }
}
