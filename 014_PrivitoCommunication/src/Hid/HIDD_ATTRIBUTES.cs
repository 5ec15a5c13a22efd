/*
 * Sequential record that HidD_GetAttributes fills with size, vendor, product and version numbers.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

[StructLayout(LayoutKind.Sequential)]
public struct HIDD_ATTRIBUTES
{
    public uint Size;
    public ushort VendorID;
    public ushort ProductID;
    public ushort VersionNumber;
}
