/*
 * Lays out MSIO TX duplication and routing tables as fixed inline byte arrays: twelve bytes for
 * duplicate channels, and three twelve-byte arrays (36 bytes) for routing.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Matches C struct msio_tx_dup_chann_properties
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MsioTxDupChannProperties
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] dupChannels;  // MAX_MSIO_PINS=12
    }

    /// <summary>
    /// Matches C struct msio_tx_routing_table
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MsioTxRoutingTable
    {
        /// <summary>
        /// A default-constructed struct leaves all three arrays null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] isRoutedGpioArr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] sourcePhyArr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] sourceChannelArr;
    }
}
