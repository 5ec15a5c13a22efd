/*
 * Checks the package files against a hash manifest embedded in the executable. Each manifest line
 * holds a 64-character expected value, two separator characters and a relative path. A missing
 * manifest, a path outside the root, or a missing or changed file throws an IOException at the
 * first failure.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Newtonsoft.Json;
namespace BuddyUpdater {
    static class Integrity {
        public static void Check(string root) {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("payload.sha256")) {
                if (stream == null) throw new IOException("The package integrity manifest is missing.");
                using (var reader = new StreamReader(stream)) {
                    string line; while ((line = reader.ReadLine()) != null) {
                        // A line needs 64 characters, two separators and at least one path
                        // character, so shorter lines, including blank ones, are skipped.
                        if (line.Length < 67) continue;
                        string expected = line.Substring(0, 64), relative = line.Substring(66);
                        string path = Path.GetFullPath(Path.Combine(root, relative));
                        // Paths that resolve outside the root, such as "..\x", fail this
                        // case-insensitive prefix test. The trailing separator keeps a sibling
                        // like "root2" from matching.
                        if (!path.StartsWith(Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) throw new IOException("Invalid package path.");
                        if (!File.Exists(path) || Firmware.Hash(File.ReadAllBytes(path)) != expected) throw new IOException("A package file is missing or changed: " + relative + ". Open the original Buddy Updater download again.");
                    }
                }
            }
        }
    }
}
