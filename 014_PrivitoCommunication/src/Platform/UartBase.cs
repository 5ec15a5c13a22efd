/*
 * Declares P/Invoke entry points into the C library and the dynamic loader library on Linux:
 * loading shared libraries and resolving symbols, opening, reading and writing file descriptors,
 * ioctl calls, and termios serial line settings. Callers pass raw pointers for buffers and termios
 * structures and own that unmanaged memory. LibcHelper turns an error number into readable text.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Platform
{
	/// <summary>
	/// A class that wraps interop calls on linux.
	/// </summary>
	public class LinuxApiWrapper
	{
		private const string LIB_C = "libc";
		
		private const string LIB_DL = "libdl";

		/// <summary>
		/// Perform lazy binding.
		/// </summary>
		public static int RTLD_LAZY = 0x0001;

		/// <summary>
		/// Perform immediate binding.
		/// </summary>
		public const int RTLD_NOW = 0x0002;
		
		/// <summary>
		/// dlopen returns a library handle, or zero on failure, after which dlerror returns a
		/// pointer to text describing the last loader error; handles are released with dlclose.
		/// </summary>
		[DllImport(LIB_DL)]
		public static extern IntPtr dlopen(string fileName, int flags);
		[DllImport(LIB_DL)] public static extern IntPtr dlerror();
		[DllImport(LIB_DL)] public static extern IntPtr dlsym(IntPtr handle, string symbol);
		[DllImport(LIB_DL)] public static extern int dlclose(IntPtr handle);

		[DllImport(LIB_C)]
		public static extern int open(string pathname, int flags);

		[DllImport(LIB_C)] public static extern int close(int fd);
		[DllImport(LIB_C)] public static extern int read(int fd, IntPtr buf, int count);
		[DllImport(LIB_C)] public static extern int write(int fd, IntPtr buf, int count);

		[DllImport(LIB_C)] public static extern int ioctl(int fd, int request, IntPtr response);
		[DllImport(LIB_C)] public static extern int ioctl(int fd, int request, int param);

		[DllImport(LIB_C)] public static extern int usleep(uint timeout);
		[DllImport(LIB_C)] public static extern int tcgetattr(int fd, IntPtr termiosPtr);
		[DllImport(LIB_C)] public static extern int tcsetattr(int fd, int optionalActions, IntPtr termiosPtr);
		[DllImport(LIB_C)] public static extern int cfsetspeed(IntPtr termiosPtr, int speed);
		[DllImport(LIB_C)] public static extern int tcflush(int fd, int direction);
		[DllImport(LIB_C)] public static extern int tcdrain(int fd);
		[DllImport(LIB_C)] public static extern int cfgetospeed(IntPtr termiosPtr);
		[DllImport(LIB_C)] public static extern int cfgetispeed(IntPtr termiosPtr);
		[DllImport(LIB_C)] public static extern IntPtr strerror(int errnum);
		
		[DllImport(LIB_C)] private static extern IntPtr __errno_location();
		/// <summary>
		/// Reads the calling thread's errno through the pointer libc returns; it has to be read
		/// right after the failing call, before another libc call can change it.
		/// </summary>
		public static int errno => Marshal.ReadInt32(__errno_location());
	}

	public static class LibcHelper
	{
		public static string GetErrorInfo(int returnCode)
		{
			IntPtr ptr = LinuxApiWrapper.strerror(returnCode);
			// strerror returns a pointer to text owned by libc; a zero pointer gives an empty
			// text, and the number is still appended after it.
			string errStr = ptr != IntPtr.Zero ? Marshal.PtrToStringAnsi(ptr) : string.Empty;
			return $"{errStr} (return code: '{returnCode}')";
		}
	}
}
