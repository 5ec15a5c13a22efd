namespace Privito.Abstractions
{
    /// <summary>
    /// No explicit values, so members take their positions in order; adding a member anywhere but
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
        SingleLaneActive1000,
        ActiveTransferCapPD,
        ActiveTransferDanCapPD,
        ActiveTransferExternalDanOverlay,
        ActiveTransferInternalDanOverlay,
        Automatic,
        B0,
        CompressionX2,
        CompressionX3,
        CompressionX10,
        Deactivated,
        Default,
        DeviceSpecific,
        Dual,
        EdidEmulation,
        EdidThrough,
        Fabric4K30Hz,
        Flex,
        ForcedMute,
        Hex,
        HighCompression,
        LLPPF,
        LowCompression,
        LowCompressionAudio,
        NotAvailable,
        Penta,
        Quadruple,
        Single,
        Speed4K30Hz,
        Speed4K30HzHdbaseT,
        Triple,
        Unknown,
        Wit,
    }

    public static class OperationModeExtensions
    {
        static readonly OperationMode[] _active =
        {
            OperationMode.Active, OperationMode.Active250, OperationMode.Active500, OperationMode.Active1000,
            OperationMode.SingleLaneActive1000, OperationMode.ActiveTransferCapPD, OperationMode.ActiveTransferDanCapPD,
            OperationMode.ActiveTransferExternalDanOverlay, OperationMode.ActiveTransferInternalDanOverlay,
        };

        static readonly OperationMode[] _lppf = { OperationMode.LPPF1, OperationMode.LPPF2, OperationMode.LPPFSlow, OperationMode.LPPFFast, OperationMode.LLPPF };

        /// <summary>
        /// The modes that carry data over the link.
        /// </summary>
        public static bool IsActive(this OperationMode mode) => System.Array.IndexOf(_active, mode) >= 0;

        public static bool IsLPPF(this OperationMode mode) => System.Array.IndexOf(_lppf, mode) >= 0;

        /// <summary>
        /// Modes that could not be read show "N/A"; the others their name.
        /// </summary>
        public static string GetDisplayValue(this OperationMode mode) =>
            mode == OperationMode.None || mode == OperationMode.NotAvailable || mode == OperationMode.Unknown ? "N/A" : mode.ToString();
    }
}
