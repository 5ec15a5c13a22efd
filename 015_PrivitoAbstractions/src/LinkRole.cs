/*
 * Roles; None, Master and Slave alias Unknown, Initiator and Follower, so Unknown stays zero.
 */
namespace Privito.Abstractions
{
    public enum LinkRole
    {
        Unknown,
        Follower,
        Initiator,
        Source,
        Sink,
        Leaf,
        Disabled,
        None = Unknown,
        Master = Initiator,
        Slave = Follower,
    }
}
