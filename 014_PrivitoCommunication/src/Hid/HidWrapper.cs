/*
 * Static bindings to hid.dll using StdCall, with bool results marshalled as one byte.
 * HidD_GetHidGuid yields the HID interface class GUID that SetupApiWrapper's enumeration takes;
 * the other calls take an open device handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

public static class HidWrapper
{
    [DllImport("hid.dll", CallingConvention = CallingConvention.StdCall)]
    public static extern void HidD_GetHidGuid(out Guid hidGuid);

    [DllImport("hid.dll", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool HidD_GetAttributes(nint HidDeviceObject, out HIDD_ATTRIBUTES Attributes);

    /// <summary>
    /// The string calls write a wide-character string into a caller-allocated buffer whose length
    /// is in bytes, so 256 characters need 512.
    /// </summary>
    [DllImport("hid.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool HidD_GetManufacturerString(nint HidDeviceObject, nint Buffer, uint BufferLength);

    [DllImport("hid.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool HidD_GetProductString(nint HidDeviceObject, nint Buffer, uint BufferLength);
}
