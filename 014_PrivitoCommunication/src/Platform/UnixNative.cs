/*
 * Mirrors Unix terminal-control constants and the termios structure so serial-port settings can
 * cross into native calls.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.Platform
{
    internal enum ControlCharacters : int
    {
        VMIN = 6,
        VTIME = 5
    }

    /// <summary>
    /// CS8 equals the whole CSIZE mask (48), so clearing CSIZE from c_cflag and then OR-ing CS8
    /// selects 8 data bits.
    /// </summary>
    internal enum ControlFlags : int
    {
        CSIZE = 48,
        PARENB = 256,
        CS8 = 48
    }

    internal enum InputFlags : int
    {
        IGNBRK = 1,
        BRKINT = 2,
        IGNPAR = 4,
        PARMRK = 8,
        INPCK = 16,
        ISTRIP = 32,
        INLCR = 64,
        IGNCR = 128,
        ICRNL = 256,
        IUCLC = 512,
        IXON = 1024,
        IXANY = 2048,
        IXOFF = 4096,
        IMAXBEL = 8192,
        IUTF8 = 16384
    }

    /// <summary>
    /// Sequential layout with c_cc marshalled inline as exactly 32 bytes. Field order and sizes
    /// must match the native struct, or every field after a mismatch is read at the wrong offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct termios
    {
        public int c_iflag;
        public int c_oflag;
        public int c_cflag;
        public int c_lflag;
        public byte c_line;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] c_cc;
        public int c_ispeed;
        public int c_ospeed;
    }

    internal enum IoCtlRequest : int
    {
        FIONREAD = 21531
    }

    internal enum LineFlags : int
    {
        ECHO = 8,
        ECHONL = 64,
        ICANON = 2,
        IEXTEN = 32768,
        ISIG = 1,
    }

    public enum OpenFlags : int
    {
        O_RDONLY = 0,
        O_WRONLY = 1,
        O_RDWR = 2,
        O_NOCTTY = 256,
        O_NDELAY = 2048
    }
}
