namespace Privito.Abstractions
{
    /// <summary>
    /// Unknown is zero, so an unset role reads as unknown.
    /// </summary>
    public enum LinkRole
    {
        Unknown,
        Follower,
        Initiator,
        None = Unknown,
        Master = Initiator,
        Slave = Follower,
        Source,
        Sink,
        Leaf,
        Disabled,
    }
}
