/*
 * Win32 interop for HID devices: native layouts for USB descriptor requests, file I/O wrappers
 * that hand back the Win32 error, SetupAPI enumeration, and hid.dll queries. A device is found by
 * getting a device info set for the HID interface GUID, enumerating its devices and interfaces by
 * index until a null result, asking for the detail size and then the detail with that size for the
 * device path, and finally destroying the set. The path is opened with CreateFile, and that handle
 * is shared by ReadFile, WriteFile, GetOverlappedResultEx, CancelIoEx and the HidD_ queries until
 * CloseHandle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Privito.Communication.Hid;
using Privito.Communication.Platform;

namespace Privito.Communication.Hid
{
    public static partial class Kernel32Wrapper
    {
        /// <summary>
        /// IOCTL_USB_GET_DESCRIPTOR_FROM_NODE_CONNECTION request header (12 bytes, packed).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_DESCRIPTOR_REQUEST
        {
            /// <summary>
            /// With Pack = 1 the fields sit back to back with no padding, 4 + 1 + 1 + 2 + 2 + 2 =
            /// 12 bytes; the fields after ConnectionIndex follow the layout of a USB setup packet.
            /// </summary>
            public uint ConnectionIndex;
            public byte bmRequest;
            public byte bRequest;
            public ushort wValue;
            public ushort wIndex;
            public ushort wLength;
        }

        /// <summary>
        /// PnP strings of a USB device.
        /// </summary>
        public struct USB_DEVICE_PNP_STRINGS
        {
            public string DeviceId;
            public string DeviceDesc;
            public string HwId;
            public string Service;
            public string DeviceClass;
            public string PowerState;
        }
    }
}

namespace Privito.Native.Windows
{
    /// <summary>
    /// File calls for HID handles, with the Win32 error of a failed call handed back.
    /// </summary>
    public static class kernel32
    {
        /// <summary>
        /// Library name shared by the DllImport declarations below.
        /// </summary>
        private const string KERNEL32 = "kernel32.dll";

        public static IntPtr CreateFile(string fileName, FileAccess access, FileShare share, IntPtr securityAttributes,
            FileMode mode, int flags, IntPtr templateFile)
        {
            return WinApiWrapper.CreateFile(fileName, access, share, securityAttributes, mode, flags, templateFile);
        }

        public static bool CloseHandle(IntPtr handle) => WinApiWrapper.CloseHandle(handle);

        /// <summary>
        /// SetLastError = true makes the runtime save the thread's last error right after the call,
        /// so Marshal.GetLastWin32Error in the wrappers reads this call's code; the EntryPoint lets
        /// the private import keep a name apart from the public WriteFile overloads.
        /// </summary>
        [DllImport(KERNEL32, SetLastError = true, EntryPoint = "WriteFile")]
        private static extern bool WriteFileNative(IntPtr handle, [In] byte[] buffer, uint count, out uint written, ref NativeOverlapped overlapped);

        [DllImport(KERNEL32, SetLastError = true, EntryPoint = "ReadFile")]
        private static extern bool ReadFileNative(IntPtr handle, [Out] byte[] buffer, uint count, out uint read, ref NativeOverlapped overlapped);

        /// <summary>
        /// error is 0 on success and the Win32 code on failure; a pending overlapped write returns
        /// false with 997 (ERROR_IO_PENDING), which GetOverlappedResultEx then waits on.
        /// </summary>
        public static bool WriteFile(IntPtr handle, byte[] buffer, uint count, out uint written, ref NativeOverlapped overlapped, out uint error)
        {
            var rc = WriteFileNative(handle, buffer, count, out written, ref overlapped);
            // The error is read straight after the native call, before anything else can overwrite
            // the thread's last error.
            error = rc ? 0 : (uint)Marshal.GetLastWin32Error();
            return rc;
        }

        /// <summary>
        /// Same contract as the overload above, with the OVERLAPPED given as a pointer; IntPtr.Zero
        /// makes it a plain synchronous write.
        /// </summary>
        public static bool WriteFile(IntPtr handle, byte[] buffer, uint count, out uint written, IntPtr overlapped, out uint error)
        {
            var rc = WinApiWrapper.WriteFile(handle, buffer, count, out written, overlapped);
            error = rc ? 0 : (uint)Marshal.GetLastWin32Error();
            return rc;
        }

        public static bool ReadFile(IntPtr handle, byte[] buffer, uint count, out uint read, ref NativeOverlapped overlapped, out uint error)
        {
            var rc = ReadFileNative(handle, buffer, count, out read, ref overlapped);
            error = rc ? 0 : (uint)Marshal.GetLastWin32Error();
            return rc;
        }

        /// <summary>
        /// Unlike the other three read and write overloads, this one hands back no error code.
        /// </summary>
        public static bool ReadFile(IntPtr handle, byte[] buffer, uint count, out uint read, IntPtr overlapped)
        {
            return WinApiWrapper.ReadFile(handle, buffer, count, out read, overlapped);
        }

        /// <summary>
        /// Waits up to timeoutMs for the operation started with this OVERLAPPED; on timeout it
        /// returns false with error 258 (WAIT_TIMEOUT).
        /// </summary>
        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool GetOverlappedResultEx(IntPtr handle, ref NativeOverlapped overlapped, out uint transferred, int timeoutMs, bool bAlertable);

        /// <summary>
        /// Cancels I/O on the handle that was started with this OVERLAPPED; returns false with 1168
        /// (ERROR_NOT_FOUND) when nothing is left to cancel.
        /// </summary>
        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool CancelIoEx(IntPtr handle, ref NativeOverlapped overlapped);
    }

    /// <summary>
    /// SetupAPI enumeration over SetupApiWrapper: each call gives the item, or null past the last.
    /// </summary>
    public static class SetupApiLibrary
    {
        /// <summary>
        /// Combined as DIGCF_PRESENT | DIGCF_DEVICEINTERFACE = 0x12, the set lists only present
        /// devices that expose an interface of the given class GUID.
        /// </summary>
        public const uint DIGCF_PRESENT = 0x00000002;
        public const uint DIGCF_DEVICEINTERFACE = 0x00000010;

        public static IntPtr SetupDiGetClassDevs(Guid classGuid, string enumerator, uint flags)
        {
            // No parent window is passed; the returned set must be freed with
            // SetupDiDestroyDeviceInfoList.
            return SetupApiWrapper.SetupDiGetClassDevs(in classGuid, enumerator, IntPtr.Zero, flags);
        }

        public static SP_DEVINFO_DATA? SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint index)
        {
            // cbSize must be set before the call because SetupAPI checks it; indexes count from 0,
            // and past the last device the call fails (ERROR_NO_MORE_ITEMS), giving null.
            var data = new SP_DEVINFO_DATA { cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) };
            return SetupApiWrapper.SetupDiEnumDeviceInfo(deviceInfoSet, index, out data) ? data : null;
        }

        public static SP_DEVICE_INTERFACE_DATA? SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, SP_DEVINFO_DATA devInfo, Guid interfaceClassGuid, uint index)
        {
            var data = new SP_DEVICE_INTERFACE_DATA { cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DATA)) };
            return SetupApiWrapper.SetupDiEnumDeviceInterfaces(deviceInfoSet, in devInfo, in interfaceClassGuid, index, out data) ? data : null;
        }

        /// <summary>
        /// The buffer size the detail data needs; 0 on failure.
        /// </summary>
        public static uint SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, SP_DEVICE_INTERFACE_DATA interfaceData)
        {
            // This probe with no buffer fails by design and reports only the size needed, so its
            // return value is ignored.
            SetupApiWrapper.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, in interfaceData, IntPtr.Zero, 0, out uint requiredSize, IntPtr.Zero);
            return requiredSize;
        }

        /// <summary>
        /// size should be the value from the probe overload above; the buffer is allocated at
        /// exactly that size.
        /// </summary>
        public static SP_DEVICE_INTERFACE_DETAIL_DATA SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, SP_DEVICE_INTERFACE_DATA interfaceData, uint size)
        {
            var buffer = Marshal.AllocHGlobal((int)size);
            try
            {
                // cbSize is the size of the fixed part: the DWORD plus one character, aligned.
                uint cbSize = IntPtr.Size == 8 ? 8u : (uint)(4 + Marshal.SystemDefaultCharSize);
                // cbSize goes into the first four bytes and is the fixed-part size SetupAPI
                // checks, not the buffer size: 8 in a 64-bit process, and 4 + 2 = 6 in a 32-bit
                // one with two-byte characters.
                Marshal.WriteInt32(buffer, (int)cbSize);
                if (!SetupApiWrapper.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, in interfaceData, buffer, size, out _, IntPtr.Zero))
                {
                    throw new InvalidOperationException($"SetupDiGetDeviceInterfaceDetail failed, error {Marshal.GetLastWin32Error()}.");
                }

                // The path starts right after the four-byte cbSize and is read up to its
                // terminating NUL; the managed string copy outlives the buffer freed below.
                return new SP_DEVICE_INTERFACE_DETAIL_DATA
                {
                    cbSize = cbSize,
                    DevicePath = Marshal.PtrToStringAuto(buffer + 4),
                };
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// After this the set handle, and any SP_DEVINFO_DATA taken from it, must not be used.
        /// </summary>
        public static bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet) => SetupApiWrapper.SetupDiDestroyDeviceInfoList(deviceInfoSet);
    }

    /// <summary>
    /// hid.dll calls over HidWrapper.
    /// </summary>
    public static class HidLibrary
    {
        /// <summary>
        /// Buffer length in bytes: room for 127 UTF-16 characters plus the terminating NUL.
        /// </summary>
        private const int ProductStringBytes = 256;

        public static Guid HidD_GetHidGuid()
        {
            // The HID interface class GUID, for use with SetupDiGetClassDevs and
            // SetupDiEnumDeviceInterfaces.
            HidWrapper.HidD_GetHidGuid(out var guid);
            return guid;
        }

        public static HIDD_ATTRIBUTES? HidD_GetAttributes(IntPtr handle)
        {
            // Size must be set before the call; null when the device does not answer the query.
            var attributes = new HIDD_ATTRIBUTES { Size = (uint)Marshal.SizeOf(typeof(HIDD_ATTRIBUTES)) };
            return HidWrapper.HidD_GetAttributes(handle, out attributes) ? attributes : null;
        }

        /// <summary>
        /// The product string, or "" when the device gives none.
        /// </summary>
        public static string HidD_GetProductString(IntPtr handle)
        {
            // AllocHGlobal does not zero the memory; the string is read only when the call reports
            // success.
            var buffer = Marshal.AllocHGlobal(ProductStringBytes);
            try
            {
                // On success the UTF-16 text up to the first NUL is copied out before the buffer
                // is freed.
                return HidWrapper.HidD_GetProductString(handle, buffer, ProductStringBytes)
                    ? Marshal.PtrToStringUni(buffer) ?? string.Empty
                    : string.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
