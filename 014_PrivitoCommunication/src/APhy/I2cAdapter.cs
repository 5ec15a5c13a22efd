/*
 * Sequential adapter node; name is marshalled inline as a fixed 256-character buffer, and next
 * holds another node's address.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct I2cAdapter
{
    public int handle;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string name;
    public int mutex;
    public nint next;
}
