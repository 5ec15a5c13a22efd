/*
 * Sequential interface record; the unnamed Reserved field is pointer-sized, so the struct size
 * differs between 32- and 64-bit processes.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

[StructLayout(LayoutKind.Sequential)]
public struct SP_DEVICE_INTERFACE_DATA
{
    public uint cbSize;
    public Guid InterfaceClassGuid;
    public uint Flags;
    nuint Reserved;
}
