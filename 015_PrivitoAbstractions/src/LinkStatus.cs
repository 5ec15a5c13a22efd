/*
 * Down is zero and the default; Linked, NotLinked and NoLock are aliases.
 */
namespace Privito.Abstractions
{
    public enum LinkStatus
    {
        Down,
        Up,
        Locked,
        Unlocked,
        None,
        Unknown,
        Linked = Up,
        NotLinked = Down,
        NoLock = Unlocked,
    }
}
