/*
 * Detail record with DevicePath inline as 256 characters; CharSet.Auto makes them Unicode on
 * Windows.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public struct SP_DEVICE_INTERFACE_DETAIL_DATA
{
    public uint cbSize;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string DevicePath;
}
