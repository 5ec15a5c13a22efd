namespace Privito.Abstractions
{
    /// <summary>
    /// UsingStraps is zero and the default; LinkIsNotActive is last.
    /// </summary>
    public enum LinkMode
    {
        UsingStraps,
        LongReachMode250,
        HDBaseTMode500,
        LinkIsNotActive
    }
}
