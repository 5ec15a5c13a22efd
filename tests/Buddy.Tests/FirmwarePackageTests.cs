/*
 * Checks that FirmwarePackage.Load accepts a well-formed package for each model and refuses one
 * with an extra entry, a damaged CRC or swapped component ids. It also checks that Firmware.Parse
 * reads every metadata record trailing an image. Each package is built by Packages as a ZIP,
 * written to its own temp folder and loaded from that path, so every test reads a real file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BuddyUpdater;

namespace Buddy.Tests
{
    public class FirmwarePackageTests
    {
        [Theory]
        [InlineData("TX", (byte)2)]
        [InlineData("RX", (byte)0)]
        public void PackageOfEachModelLoads(string model, byte subFlag)
        {
            // Packages.Load uses the default versions "1.2.3" and "4.5.6", which the asserts below
            // expect; only the sub flag differs by model (TX 2, RX 0).
            var package = Packages.Load(model);
            Assert.Equal(model, package.Profile.Model);
            Assert.Equal("1.2.3", package.MainVersion);
            Assert.Equal("4.5.6", package.SubVersion);
            Assert.Equal(new[] { "MCU_MAIN", "MCU_SUB" }, package.Components.Select(c => c.Kind));
            Assert.Equal(new[] { (byte)0, subFlag }, package.Components.Select(c => c.Flag));
            // The digest is of the whole .bin file at SourcePath, not of either image inside it.
            Assert.Equal(Firmware.Hash(File.ReadAllBytes(package.SourcePath)), package.Sha256);
        }

        [Fact]
        public void WrongEntryCountIsRefused()
        {
            var entries = Packages.Entries("TX");
            // A third entry beside upgrade.json and the two images is enough to make the package
            // unsupported.
            entries["extra.bin"] = new byte[] { 1 };
            var error = Assert.Throws<InvalidDataException>(() => FirmwarePackage.Load(Packages.Write(Packages.Zip(entries))));
            Assert.Contains("not a supported Buddy firmware package", error.Message);
        }

        [Fact]
        public void ImageNotMatchingItsCrcIsRefused()
        {
            var entries = Packages.Entries("RX");
            var zip = Packages.Zip(entries);
            // Change the main image's CRC-32 in its local header (name at +30, CRC at +14) and in
            // the central directory (name at +46, CRC at +16), so that both headers still agree.
            var name = Encoding.ASCII.GetBytes(entries.Keys.First(k => k.StartsWith("MCU_MAIN")));
            // The name occurs twice in the ZIP; for each hit, a central directory signature ('P',
            // 'K', 1) at name - 46 selects that header's CRC, otherwise the local header's is
            // taken. XOR with 0xFF changes one CRC byte while the stored image stays intact, so
            // only the checksum comparison can fail.
            foreach (int at in Enumerable.Range(0, zip.Length - name.Length).Where(i => name.Select((b, j) => zip[i + j] == b).All(x => x)))
                zip[zip[at - 46] == 0x50 && zip[at - 45] == 0x4B && zip[at - 44] == 1 ? at - 46 + 16 : at - 30 + 14] ^= 0xFF;
            var error = Assert.Throws<InvalidDataException>(() => FirmwarePackage.Load(Packages.Write(zip)));
            Assert.Contains("failed its package checksum", error.Message);
        }

        [Theory]
        [InlineData("TX", 1, 3)]
        [InlineData("RX", 0, 2)]
        public void WrongComponentIdsAreRefused(string model, int first, int second)
        {
            // The ids are swapped between models: TX gets RX's default pair 1, 3 and RX gets TX's
            // pair 0, 2.
            var zip = Packages.Zip(Packages.Entries(model, ids: new[] { first, second }));
            var error = Assert.Throws<InvalidDataException>(() => FirmwarePackage.Load(Packages.Write(zip)));
            Assert.Contains("component selector", error.Message);
        }

        [Fact]
        public void ParseReadsEveryMetadataRecordAndKeepsTheImage()
        {
            var first = Packages.Metadata("MCU_MAIN", "HDP-EUB40-RX", "2.0.1");
            var second = Packages.Metadata("MCU_MAIN", "HDP-EUB40-RX", "2.0.1");
            second["pif_index"] = "2020000";
            // Two records follow a four-byte image; they differ only in pif_index, so the asserts
            // can tell which record landed at which index.
            var bytes = Packages.Component(new byte[] { 1, 2, 3, 4 }, first, second);
            var firmware = new Firmware("f.bin", "HDMI-RX", "MCU_MAIN", 0, Firmware.Hash(bytes));
            firmware.Parse(bytes);
            Assert.Equal(2, firmware.Metadata.Count);
            Assert.Equal("V2.0.1", (string)firmware.Metadata[0]["software_info"]);
            Assert.Equal("2020000", (string)firmware.Metadata[1]["pif_index"]);
            // Data holds the whole component as given, records and trailing offset included, not
            // just the four image bytes.
            Assert.Equal(bytes, firmware.Data);
        }

        [Fact]
        public void ParseRefusesARecordRunningPastTheEnd()
        {
            var bytes = Packages.Component(new byte[] { 1, 2, 3, 4 }, Packages.Metadata("MCU_SUB", "GSV5K6_RISCV_RX", "1.0.0"));
            // The image is four bytes, so the record head starts at 4 and its size field sits at 4
            // + 4 and 4 + 5; 0xFFFF there claims far more bytes than remain.
            bytes[4 + 4] = 0xFF; bytes[4 + 5] = 0xFF;
            Assert.Throws<InvalidDataException>(() => new Firmware("f.bin", "RX", "MCU_SUB", 0, "").Parse(bytes));
        }
    }
}
