/*
 * Flashing is zero and the default; Synced aliases Steady, NotSynced aliases Flashing.
 */
namespace Privito.Abstractions
{
    public enum VideoStatus
    {
        Flashing,
        Steady,
        Off,
        NoHdmi,
        Synced = Steady,
        NotSynced = Flashing,
    }
}
