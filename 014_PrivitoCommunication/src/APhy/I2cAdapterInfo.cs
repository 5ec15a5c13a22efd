/*
 * Sequential info record: name inline as a fixed 256-character buffer, then an id and a use flag.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct I2cAdapterInfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string name;
    public uint id;
    public uint isUsed;
}
