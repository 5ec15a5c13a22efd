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
        TSwitchDevice,
        Unknown,
        Unspecified = Unknown,
        NotAvailable,
        Daisy = DaisyChainDevice,
        SingleDeviceConfigurationDevice,
        Back,
        Front,
        Local,
        Remote,
        CAM,
        Chip,
        IPG,
        RX,
        TX,
        SDCUnit_a,
        VCon,
        VPro,
    }
}
