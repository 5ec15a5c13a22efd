/*
 * Mirrors a native version record in order: three 16-bit numbers, then four pointer-sized fields
 * holding native string addresses.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

/* API version type */
[StructLayout(LayoutKind.Sequential)]
public struct APhySdkVersion
{
    public ushort major;
    public ushort minor;
    public ushort patch;
    public nint label1; // IntPtr for char*
    public nint label2;
    public nint stamp;
    public nint versionString;
}
