namespace Privito.Abstractions
{
    /// <summary>
    /// Where the A-PHY firmware was loaded from, as the software register reports it.
    /// </summary>
    public enum APhyLoadSource
    {
        None = 0,
        RomBoot = 1,
    }
}
