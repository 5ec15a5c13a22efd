using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace BuddyUpdater {
    /// <summary>One USB serial function as Windows lists it.</summary>
    public sealed class UsbDevice {
        /// <summary>COM name, or null while the function has no port.</summary>
        public string Port { get; set; }
        /// <summary>USB device instance id; it stays the same while the unit returns to the same PC port.</summary>
        public string Id { get; set; }
        /// <summary>Device Manager problem code, 0 when the device works.</summary>
        public int Error { get; set; }
    }

    public static class WindowsDevices {
        /// <summary>
        /// USB functions of the Ports class, and USB CDC serial functions (compatible id
        /// USB\Class_02&amp;SubClass_02) that have no working driver yet.
        /// </summary>
        public static IEnumerable<UsbDevice> List() {
            var result = new List<UsbDevice>();
            using (var search = new ManagementObjectSearcher(@"SELECT DeviceID, Name, PNPClass, CompatibleID, ConfigManagerErrorCode FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB\\%'"))
            using (var found = search.Get())
                foreach (ManagementObject device in found) {
                    using (device) {
                        var compatible = device["CompatibleID"] as string[] ?? new string[0];
                        bool serial = string.Equals(device["PNPClass"] as string, "Ports", StringComparison.OrdinalIgnoreCase);
                        int error = Convert.ToInt32(device["ConfigManagerErrorCode"] ?? 0);
                        if (!serial && (error == 0 || !compatible.Any(x => x.StartsWith(@"USB\Class_02&SubClass_02", StringComparison.OrdinalIgnoreCase)))) continue;
                        var com = Regex.Match(device["Name"] as string ?? "", @"\((COM\d+)\)");
                        result.Add(new UsbDevice { Id = (string)device["DeviceID"], Port = com.Success ? com.Groups[1].Value : null, Error = error });
                    }
                }
            return result;
        }

        /// <summary>
        /// Installs every .inf in the bundled driver folder with pnputil (needs administrator
        /// rights) and returns pnputil's exit code; 3010 means installed with a restart pending.
        /// </summary>
        public static int InstallDriver(string root) {
            string pnputil = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? "Sysnative" : "System32", "pnputil.exe");
            using (var process = Process.Start(new ProcessStartInfo(pnputil, "/add-driver \"" + Path.Combine(root, "driver", "*.inf") + "\" /install") { UseShellExecute = false, CreateNoWindow = true })) {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// When a listed USB serial function reports a problem, runs this program again elevated
        /// with --install-driver and waits for it.
        /// </summary>
        public static void EnsureDriver(string root, Action<string> status) {
            if (!List().Any(x => x.Error != 0)) return;
            status("Installing the Buddy USB driver. Approve the Windows administrator prompt.");
            int code;
            using (var process = Process.Start(new ProcessStartInfo(Path.Combine(root, "Buddy.App.exe"), "--install-driver") { UseShellExecute = true, Verb = "runas", WorkingDirectory = root })) {
                process.WaitForExit();
                code = process.ExitCode;
            }
            if (code == 3010) throw new IOException("Windows needs a restart to finish the USB driver setup. Restart this PC, then open Buddy Updater again.");
            if (code != 0) throw new IOException("The Buddy USB driver setup did not finish (code " + code + "). Contact support.");
        }
    }
}
