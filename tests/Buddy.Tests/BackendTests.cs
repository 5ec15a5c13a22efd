/*
 * Builds VS6320 HEX files with Vs6320Images and checks what PrivitoBackend makes of them. A
 * four-bank file is reported with 4 entries and gives its build version. A file with one corrupted
 * record checksum is refused with InvalidDataException, and so is the FourBankHex variant built
 * with BankType.ApplicationFw. A second class runs Buddy.App.exe under Mono in both check modes,
 * with a written package and a HEX file. It expects exit code 0, a result file saying "passed" and
 * PNG screenshots that are more than one colour.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using BuddyUpdater;
using Privito.Abstractions;
using Tests.Shared;

namespace Buddy.Tests
{
    /// <summary>PrivitoBackend's HEX checks, on VS6320 HEX files built with 011's writers.</summary>
    public class BackendTests
    {
        [Fact]
        public void FourBankHexIsInspectedAndGivesItsVersion()
        {
            var hex = Vs6320Images.FourBankHex();
            // The inspection text must name the four bank entries, and TargetVersion must read
            // back the version Vs6320Images built the file with.
            Assert.Contains("4 entries", new PrivitoBackend().InspectImage(hex));
            Assert.Equal(Vs6320Images.Version.ToString(), PrivitoBackend.TargetVersion(hex));
        }

        [Fact]
        public void HexWithBadChecksumIsRefused()
        {
            var hex = Vs6320Images.FourBankHex();
            var lines = File.ReadAllLines(hex);
            // The last two digits of the second record are its checksum.
            lines[1] = lines[1].Substring(0, lines[1].Length - 2) + ((Convert.ToByte(lines[1].Substring(lines[1].Length - 2), 16) + 1) & 0xFF).ToString("X2");
            // Adding 1 and masking with 0xFF keeps the value to two hex digits, so a checksum of
            // FF becomes 00. The stored checksum then never matches the record.
            File.WriteAllLines(hex, lines);
            var error = Assert.Throws<InvalidDataException>(() => new PrivitoBackend().InspectImage(hex));
            Assert.Equal("HDBaseT HEX checksum failed at line 2.", error.Message);
        }

        [Fact]
        public void HexWithFirmwareInEveryBankIsRefused()
        {
            var error = Assert.Throws<InvalidDataException>(() => new PrivitoBackend().InspectImage(Vs6320Images.FourBankHex(BankType.ApplicationFw)));
            Assert.Equal("The HDBaseT HEX has an unsupported bank layout.", error.Message);
        }
    }

    /// <summary>Buddy.App's own check modes, run under mono (and Xvfb, which build/test.sh provides).</summary>
    public class AppModeTests
    {
        [Theory]
        [InlineData("--ui-smoke-test")]
        [InlineData("--ui-gallery")]
        public void CheckModePassesWithAPackageAndHex(string mode)
        {
            // Each run gets its own temporary folder, so the two Theory cases never read each
            // other's result.txt or screenshots.
            var output = Path.Combine(Path.GetTempPath(), "buddy-tests", Guid.NewGuid().ToString("N"));
            var package = Packages.Write(Packages.Zip(Packages.Entries("TX")));
            var (code, text) = Mono.Run("006_BuddyUpdater/bin/Debug/net48/Buddy.App.exe", mode, output, package, Vs6320Images.FourBankHex());
            // On a non-zero exit the failure message holds the app's output plus error.txt when
            // the app wrote one.
            Assert.True(code == 0, text + (File.Exists(Path.Combine(output, "error.txt")) ? File.ReadAllText(Path.Combine(output, "error.txt")) : ""));
            Assert.Contains("passed", File.ReadAllText(Path.Combine(output, "result.txt")));
            // Each image shows the window's controls, not one flat colour.
            foreach (var png in Directory.GetFiles(output, "*.png"))
                using (var image = new Bitmap(png))
                    Assert.True(Enumerable.Range(0, image.Width * image.Height).Select(i => image.GetPixel(i % image.Width, i / image.Width)).Distinct().Skip(1).Any(), png + " is blank.");
        }
    }
}
