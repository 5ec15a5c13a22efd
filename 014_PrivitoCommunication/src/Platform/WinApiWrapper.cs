/*
 * Declares P/Invoke signatures for the kernel32 serial-port calls and the structures they marshal.
 * CreateFile converts managed FileAccess flags to the Win32 generic access bits and passes share
 * mode, creation disposition and flags through as numbers. DCB keeps the native bit field in one
 * private uint and exposes selected flags as properties that read and write single bit ranges.
 * SetCommState fills in DCBlength before calling the native function, so callers need not set it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Privito.Communication.Platform
{
    /// <summary>
    /// kernel32 calls for COM ports on Windows.
    /// </summary>
    public static class WinApiWrapper
    {
        private const string KERNEL32 = "kernel32.dll";

        /// <summary>
        /// Device control block; the flag fields are the bits of the native bit field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DCB
        {
            public uint DCBlength;
            public uint BaudRate;
            /// <summary>
            /// Holds every flag bit of the native bit field; field order and sizes must match the
            /// native layout because the struct is marshalled sequentially.
            /// </summary>
            private uint _flags;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public sbyte XonChar;
            public sbyte XoffChar;
            public sbyte ErrorChar;
            public sbyte EofChar;
            public sbyte EvtChar;
            public ushort wReserved1;

            public uint fBinary { get => GetBits(0, 1); set => SetBits(0, 1, value); }
            public uint fParity { get => GetBits(1, 1); set => SetBits(1, 1, value); }
            /// <summary>
            /// fDtrControl is two bits wide at offset 4, so only the values 0 to 3 can be stored.
            /// </summary>
            public uint fDtrControl { get => GetBits(4, 2); set => SetBits(4, 2, value); }
            public uint fTXContinueOnXoff { get => GetBits(7, 1); set => SetBits(7, 1, value); }
            public uint fAbortOnError { get => GetBits(14, 1); set => SetBits(14, 1, value); }

            /// <summary>
            /// Shifts the range down and masks it, e.g. offset 4 and length 2 with _flags 0x30 give
            /// (0x30 &gt;&gt; 4) &amp; 3 = 3.
            /// </summary>
            private uint GetBits(int offset, int length) => (_flags >> offset) & ((1u << length) - 1);

            private void SetBits(int offset, int length, uint value)
            {
                var mask = ((1u << length) - 1) << offset;
                // Clears the range, then ORs in the shifted value masked to the range, so a value
                // that is too wide cannot spill into neighbouring flags; e.g. offset 4, length 2
                // and value 5 store only 1.
                _flags = (_flags & ~mask) | ((value << offset) & mask);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COMMTIMEOUTS
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COMSTAT
        {
            public uint Flags;
            public uint cbInQue;
            public uint cbOutQue;
        }

        [DllImport(KERNEL32, SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateFileW")]
        private static extern IntPtr CreateFileNative(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
            uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// FileAccess becomes GENERIC_READ/GENERIC_WRITE; FileShare and FileMode values are the
        /// native ones.
        /// </summary>
        public static IntPtr CreateFile(string fileName, FileAccess access, FileShare share, IntPtr securityAttributes,
            FileMode mode, int flags, IntPtr templateFile)
        {
            // Read contributes 0x80000000 and Write 0x40000000, so FileAccess.ReadWrite yields
            // 0xC0000000.
            uint desiredAccess = ((access & FileAccess.Read) != 0 ? 0x80000000u : 0) | ((access & FileAccess.Write) != 0 ? 0x40000000u : 0);
            // The int flags are reinterpreted as uint, so a value with the top bit set passes
            // through unchanged.
            return CreateFileNative(fileName, desiredAccess, (uint)share, securityAttributes, (uint)mode, (uint)flags, templateFile);
        }

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool ReadFile(IntPtr handle, [Out] byte[] buffer, uint numberOfBytesToRead, out uint numberOfBytesRead, IntPtr overlapped);

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool WriteFile(IntPtr handle, [In] byte[] buffer, uint numberOfBytesToWrite, out uint numberOfBytesWritten, IntPtr overlapped);

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool GetCommState(IntPtr handle, ref DCB dcb);

        [DllImport(KERNEL32, SetLastError = true, EntryPoint = "SetCommState")]
        private static extern bool SetCommStateNative(IntPtr handle, ref DCB dcb);

        public static bool SetCommState(IntPtr handle, ref DCB dcb)
        {
            // DCBlength has to hold the marshalled size of the struct; setting it here lets a DCB
            // built from scratch work as well as one filled by GetCommState.
            dcb.DCBlength = (uint)Marshal.SizeOf(typeof(DCB));
            return SetCommStateNative(handle, ref dcb);
        }

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool SetCommTimeouts(IntPtr handle, ref COMMTIMEOUTS timeouts);

        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool SetCommMask(IntPtr handle, int mask);

        /// <summary>
        /// Reports the pending error bits and a COMSTAT whose cbInQue counts the bytes waiting to
        /// be read.
        /// </summary>
        [DllImport(KERNEL32, SetLastError = true)]
        public static extern bool ClearCommError(IntPtr handle, out uint errors, out COMSTAT stat);
    }
}
