/*
 * Builds firmware packages in memory: JSON metadata records, component files that append those
 * records and an offset after an image, and an upgrade.json manifest naming both components.
 * Entries combines Metadata, Component and Image into a name-to-bytes map, Zip packs that map
 * without compression, and Write puts the bytes in a fresh temp folder. Load chains all three, so
 * tests that need a damaged package call the steps separately and alter the map or the ZIP bytes
 * in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BuddyUpdater;
using Newtonsoft.Json.Linq;

namespace Buddy.Tests
{
    /// <summary>Builds firmware packages (.bin ZIPs) of the layout FirmwarePackage.Load reads.</summary>
    static class Packages
    {
        public static DeviceProfile Profile(string model) => Bundle.Profile(model);

        /// <summary>
        /// chip_name depends only on whether kind is MCU_MAIN; file_name joins kind, product and
        /// version, e.g. ("MCU_MAIN", "P", "1.2.3") gives "MCU_MAIN_P_V1.2.3", which Entries reuses
        /// as the ZIP entry name.
        /// </summary>
        public static JObject Metadata(string kind, string product, string version) => new JObject {
            ["firmware_type"] = kind, ["product_name"] = product, ["chip_name"] = kind == "MCU_MAIN" ? "N32G435CB" : "W25X40C",
            ["hardware_info"] = "V1.0", ["firmware_position"] = "Default(self)", ["chip_attribute"] = "Default(self)",
            ["mapped_chip_name"] = "", ["software_info"] = "V" + version, ["file_name"] = kind + "_" + product + "_V" + version };

        /// <summary>Image bytes, then each record (8-byte head with its size at +4, JSON, 2 bytes), then the first record's offset.</summary>
        public static byte[] Component(byte[] image, params JObject[] records)
        {
            var bytes = new List<byte>(image);
            foreach (var record in records)
            {
                var json = Encoding.UTF8.GetBytes(record.ToString());
                var head = new byte[8];
                // The stored size covers the 8-byte head, the JSON and the 2 trailing bytes: a
                // 100-byte JSON is written as 110, in two bytes in the machine's byte order.
                BitConverter.GetBytes((ushort)(json.Length + 10)).CopyTo(head, 4);
                bytes.AddRange(head); bytes.AddRange(json); bytes.AddRange(new byte[2]);
            }
            // The trailer is the image length as a four-byte int, which is also where the first
            // record begins: a 3000-byte image gets 3000.
            bytes.AddRange(BitConverter.GetBytes(image.Length));
            return bytes.ToArray();
        }

        /// <summary>
        /// Only the TX sub product carries the "2_" prefix.
        /// </summary>
        public static string SubProduct(DeviceProfile p) => p.Role == "TX" ? "2_GSV5K6_RISCV_TX" : "GSV5K6_RISCV_RX";

        /// <summary>Entries of a valid package: upgrade.json and the two images (random bytes, so the ZIP stores them as they are).</summary>
        public static Dictionary<string, byte[]> Entries(string model, string main = "1.2.3", string sub = "4.5.6", int[] ids = null)
        {
            var p = Profile(model);
            var mainMeta = Metadata("MCU_MAIN", p.ProductName, main);
            var subMeta = Metadata("MCU_SUB", SubProduct(p), sub);
            string mainFile = mainMeta["file_name"] + ".bin", subFile = subMeta["file_name"] + ".bin";
            // Without ids, TX gets 0, 2 and RX gets 1, 3; a given array replaces both, and only
            // its first two items are read.
            ids = ids ?? (p.Role == "TX" ? new[] { 0, 2 } : new[] { 1, 3 });
            var manifest = new JObject { ["name"] = p.ProductName, ["upgrade"] = new JArray(
                new JObject { ["id"] = ids[0], ["upgradeName"] = mainFile }, new JObject { ["id"] = ids[1], ["upgradeName"] = subFile }) };
            return new Dictionary<string, byte[]> {
                ["upgrade.json"] = Encoding.UTF8.GetBytes(manifest.ToString()),
                [mainFile] = Component(Image(1, 3000), mainMeta),
                [subFile] = Component(Image(2, 1500), subMeta),
            };
        }

        /// <summary>
        /// A fixed seed gives the same bytes every run; Entries uses seed 1 for 3000 main bytes and
        /// seed 2 for 1500 sub bytes.
        /// </summary>
        public static byte[] Image(int seed, int length) { var bytes = new byte[length]; new Random(seed).NextBytes(bytes); return bytes; }

        public static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            using (var memory = new MemoryStream())
            {
                // leaveOpen keeps the MemoryStream usable after the archive is disposed; disposing
                // writes the central directory, so ToArray must come after the using block.
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                    foreach (var entry in entries)
                        using (var stream = zip.CreateEntry(entry.Key, CompressionLevel.NoCompression).Open())
                            stream.Write(entry.Value, 0, entry.Value.Length);
                return memory.ToArray();
            }
        }

        public static string Write(byte[] bytes, string name = "package.bin")
        {
            // A new GUID folder per call keeps equal names such as package.bin from colliding
            // between tests; the folders are left in place.
            var dir = Path.Combine(Path.GetTempPath(), "buddy-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        public static FirmwarePackage Load(string model) => FirmwarePackage.Load(Write(Zip(Entries(model))));
    }
}
