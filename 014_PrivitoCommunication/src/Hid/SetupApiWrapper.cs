/*
 * Static bindings to setupapi.dll for device enumeration. SetupDiGetClassDevs returns a
 * device-info set handle that the other calls take. Walk it by index with the enum calls, read
 * paths through SetupDiGetDeviceInterfaceDetail, and then free it.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Hid;

public static class SetupApiWrapper
{
    /// <summary>
    /// On failure this returns INVALID_HANDLE_VALUE, which is -1 as nint, not zero.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern nint SetupDiGetClassDevs(in Guid ClassGuid, [MarshalAs(UnmanagedType.LPTStr)] string Enumerator, nint hwndParent, uint Flags);

    /// <summary>
    /// Returns false once MemberIndex passes the last device, so loops count up from 0 until false.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiEnumDeviceInfo(nint DeviceInfoSet, uint MemberIndex, out SP_DEVINFO_DATA DeviceInfoData);

    /// <summary>
    /// Enumerates interfaces of one class on one device; the index also counts from 0 until false.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiEnumDeviceInterfaces(nint hDevInfo, in SP_DEVINFO_DATA devInfo, in Guid interfaceClassGuid, uint memberIndex, out SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

    /// <summary>
    /// Fills a managed detail struct and the matching device-info record.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(nint hDevInfo, in SP_DEVICE_INTERFACE_DATA deviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, out SP_DEVINFO_DATA deviceInfoData);

    /// <summary>
    /// Size query: pass zero for the buffer and its size, the call fails, and requiredSize reports
    /// the bytes to allocate.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(nint hDevInfo, in SP_DEVICE_INTERFACE_DATA deviceInterfaceData, nint deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, nint deviceInfoData);

    /// <summary>
    /// Takes requiredSize and deviceInfoData as raw pointers, so either may be zero when not
    /// wanted.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiGetDeviceInterfaceDetail(nint hDevInfo, in SP_DEVICE_INTERFACE_DATA deviceInterfaceData, nint deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, nint requiredSize, nint deviceInfoData);

    /// <summary>
    /// Frees a set from SetupDiGetClassDevs; call it once per set after enumeration.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool SetupDiDestroyDeviceInfoList(nint DeviceInfoSet);
}
