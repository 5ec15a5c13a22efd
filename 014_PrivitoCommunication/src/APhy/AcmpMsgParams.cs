/*
 * Sequential message parameters: register address, data pointer, 16-bit data length and a flag
 * byte.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct AcmpMsgParams
{
    public uint regAddress;
    public nint pData; // void*
    public ushort dataLen;
    public byte msgFlags;
}
