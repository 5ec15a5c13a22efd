namespace Privito.Abstractions
{
    /// <summary>
    /// P1 is zero and the default.
    /// </summary>
    public enum Va70xxProfile
    {
        P1,
        P2
    }
}
