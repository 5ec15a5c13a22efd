namespace Privito.Abstractions
{
    /// <summary>
    /// No explicit values, so members take their positions 0 to 18; adding a member anywhere but
    /// the end shifts every later value, and stored or exchanged numbers would then map to the
    /// wrong mode. None is zero.
    /// </summary>
    public enum OperationMode
    {
        None,
        Bypass,
        Disconnected,
        PartnerDetect,
        PartnerDetectHDSBI,
        Fallback,
        LPPF1,
        LPPF2,
        Mode500_250,
        LongReach,
        HDBaseT,
        Active,
        LPPFSlow,
        LPPFFast,
        LowPowerMode,
        Active250,
        Active500,
        Active1000,
        SingleLaneActive1000
    }
}
