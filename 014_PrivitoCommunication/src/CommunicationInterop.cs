using System;
using System.Runtime.InteropServices;
using Privito.Common.Platform;
using Privito.Communication.APhy;
using Privito.Communication.Platform;

namespace Privito.Communication
{
    /// <summary>
    /// .NET Framework (and Mono) do not look in the x64/x86/arm folders beside the program, so the
    /// native libraries this assembly P/Invokes are loaded from there by full path first; later
    /// DllImports then bind to the already loaded library.
    /// </summary>
    public static class CommunicationInterop
    {
        private static readonly string[] NativeLibs = { libvalens_aphy.LIB };

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);

        public static void LoadNativeLibsNetFramework()
        {
            if (!PlatformInfo.IsDotNetFramework)
            {
                return;
            }

            foreach (var lib in NativeLibs)
            {
                var path = PlatformInfo.ResolveNativeLib(lib, typeof(CommunicationInterop).Assembly);
                if (path == string.Empty)
                {
                    Logs.Default.Debug($"Native library '{lib}' not found beside the program; the system search path is left to find it.");
                    continue;
                }

                var handle = PlatformInfo.IsWin
                    ? LoadLibrary(path)
                    : LinuxApiWrapper.dlopen(path, LinuxApiWrapper.RTLD_NOW);
                if (handle == IntPtr.Zero)
                {
                    Logs.Default.Warn($"Failed to load native library '{path}'.");
                }
                else
                {
                    Logs.Default.Debug($"Native library '{path}' loaded.");
                }
            }
        }
    }
}
