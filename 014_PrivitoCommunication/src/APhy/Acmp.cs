/*
 * Sequential layout of one acmp node, so field order and widths must match the native struct; next
 * holds another node's address.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Acmp
{
    public AcmpModeEnum mode;
    public ChipIdEnum chipId;
    public byte logAddr;
    public byte phyAddr;
    public nint i2cAdapter; // struct I2cAdapter *
    public int mutex;
    public nint next; // struct acmp *
}
