namespace Privito.Programming
{
    /// <summary>
    /// Picks which kind of address, relative or absolute, a bank dump is given.
    /// </summary>
    public enum DumpMode
    {
        Relative,
        Absolute,

        // Other spellings used by the programs: a linear dump of an entire bank starts at 0.
        Linear = Relative,
        EntireBank = Relative,
        GlobalOffset = Relative,
        AbsoluteOffset = Absolute,
    }
}
