using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Sequential layout: the six-entry cluster array is inlined before size, so all six slots are
    /// always marshalled whatever size says.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TopologyInfo
    {
        public ushort version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public ClusterInfo[] clusters;   // SoCs information vector
        /// <summary>
        /// Valid entries in clusters; expected not to exceed 6.
        /// </summary>
        public ushort size;              // Number of clusters currently in the system
        public AppInfo fusa;             // Mandatory AppInfo object for the FUSA application
        public VersionInfo rootAppVersion;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TransactionStatus
    {
        public AppTransportStatusEnum transport;
        public HostStatusEnum host;
    }
}
