/*
 * Sequential device-info record: size, class GUID, device instance, then a pointer-sized reserved
 * field.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

[StructLayout(LayoutKind.Sequential)]
public struct SP_DEVINFO_DATA
{
    public uint cbSize;
    public Guid ClassGuid;
    public uint DevInst;
    nuint Reserved;
}
