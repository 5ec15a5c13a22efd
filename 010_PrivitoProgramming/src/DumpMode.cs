namespace Privito.Programming
{
    /// <summary>
    /// Picks which kind of address, relative or absolute, a bank dump is given.
    /// </summary>
    public enum DumpMode
    {
        Relative,
        Absolute
    }
}
