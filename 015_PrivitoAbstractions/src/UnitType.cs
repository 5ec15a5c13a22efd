/*
 * Byte-sized unit kinds by position, None zero through VPro twenty.
 */
namespace Privito.Abstractions
{
    public enum UnitType : byte
    {
        None,
        EndNodeDeviceAyalon,
        EndNodeDevice,
        DaisyChainDevice,
        SimpleDaisyChainDevice,
        TSwitchDevice,
        Unknown,
        NotAvailable,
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
        /// <summary>
        /// Unspecified aliases Unknown (six) and Daisy aliases DaisyChainDevice (three); None,
        /// Unknown and NotAvailable stay three distinct values, so a missing-type check must test
        /// each.
        /// </summary>
        Unspecified = Unknown,
        Daisy = DaisyChainDevice,
    }
}
