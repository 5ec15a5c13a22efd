/*
 * Answers questions about the running process and host from runtime values. It also builds the
 * expected path of a native library under a per-architecture folder beside the application.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Privito.Common.Platform
{
    public static class PlatformInfo
    {
        /// <summary>
        /// Pointer size reflects the process, so a 32-bit process on a 64-bit OS reports false.
        /// </summary>
        public static bool Is64Bit =>
            IntPtr.Size == 8;

        public static bool IsArm32 =>
            RuntimeInformation.ProcessArchitecture == Architecture.Arm;

        public static bool IsArm64 =>
            RuntimeInformation.ProcessArchitecture == Architecture.Arm64;

        public static bool IsArm =>
            IsArm32 || IsArm64;

        public static bool IsWin =>
            Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Any platform the runtime reports as Unix counts here.
        /// </summary>
        public static bool IsLinux =>
            Environment.OSVersion.Platform == PlatformID.Unix;

        public static bool IsLinuxArm32 =>
            IsLinux && IsArm32;

        public static bool IsLinuxArm64 =>
            IsLinux && IsArm64;

        public static bool IsLinuxArm =>
            IsLinux && IsArm;

        /// <summary>
        /// Treats runtime major version 4 as .NET Framework and every other version as .NET.
        /// </summary>
        public static bool IsDotNetFramework =>
            Environment.Version.Major == 4;

        public static bool IsDotNet =>
            !IsDotNetFramework;

        /// <summary>
        /// When the switch is not set at all, dynamic code is assumed to be supported.
        /// </summary>
        public static bool IsDynamicCodeSupported =>
            !AppContext.TryGetSwitch("System.Runtime.CompilerServices.RuntimeFeature.IsDynamicCodeSupported", out bool supported) || supported;

        /// <summary>
        /// On 64-bit Linux ARM, libName "foo" resolves to BaseDirectory/arm64/foo.so; when that
        /// file does not exist the result is string.Empty, never null.
        /// </summary>
        public static string ResolveNativeLib(string libName, Assembly assembly)
        {
            string nativeLibDir;
            if (IsArm)
            {
                nativeLibDir = Is64Bit ? "arm64" : "arm";
            }
            else
            {
                nativeLibDir = Is64Bit ? "x64" : "x86";
            }

            string sharedLibraryExt = IsLinux ? ".so" : ".dll";
            string fullPath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nativeLibDir), libName + sharedLibraryExt);
            return File.Exists(fullPath) ? fullPath : string.Empty;
        }
    }
}
