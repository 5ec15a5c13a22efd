namespace Privito.Abstractions
{
    /// <summary>
    /// Values follow declaration order; Hdbt is zero.
    /// </summary>
    public enum LinkType
    {
        Hdbt,
        Hdi,
        APhy,
        Csi,
        Uart
    }
}
