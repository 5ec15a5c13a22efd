/*
 * Holds one port's management settings in native layout; the flag marshals as one byte and the
 * partner name as a fixed 10-character inline buffer.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Matches C struct via_va70xx_aphy_port_mng_dt_info
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Va70xxAPhyPortMngDtInfo
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool enable;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string remote_partner_name;

        public byte remote_port_num;
        public byte host_ctrl;
    }
}
