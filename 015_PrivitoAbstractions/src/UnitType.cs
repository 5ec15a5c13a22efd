namespace Privito.Abstractions
{
    /// <summary>
    /// Byte values by position; None is zero.
    /// </summary>
    public enum UnitType : byte
    {
        None,
        EndNodeDeviceAyalon,
        EndNodeDevice,
        DaisyChainDevice,
        SimpleDaisyChainDevice,
        TSwitchDevice
    }
}
