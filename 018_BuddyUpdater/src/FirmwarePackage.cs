/*
 * Loads a Buddy firmware package, a ZIP holding exactly upgrade.json and two .bin images, and
 * rejects anything outside a narrow expected shape. Load reads the whole file under a size cap and
 * parses the ZIP central directory itself with ReadDirectory. It then opens the same bytes with
 * ZipArchive and requires both views to agree on names, sizes and CRCs. The manifest is read with
 * duplicate-key rejection and mapped to one of the Bundle profiles. Each listed image has its
 * trailing metadata parsed by Firmware.Parse and compared with fixed product, chip, version and
 * filename expectations before the package is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BuddyUpdater {
    public sealed class DeviceProfile {
        public readonly string Model, ProductName, DisplayName, Role, SubVersionLabel;
        public DeviceProfile(string model, string product, string display, string role, string label) { Model = model; ProductName = product; DisplayName = display; Role = role; SubVersionLabel = label; }
    }
    /// <summary>
    /// Fixed table of the four supported products. Profiles builds a new array on each call;
    /// Profile matches Model case-sensitively and ProfileForName matches ProductName ignoring case.
    /// </summary>
    public static class Bundle {
        public const string Release = "2026.11.04";
        public static DeviceProfile[] Profiles() {
            return new[] {
                new DeviceProfile("TX", "HDP-EUB40C-TX", "Buddy USB-C TX", "TX", "SUB MCU2"),
                new DeviceProfile("RX", "HDP-EUB40C-RX", "Buddy USB-C RX", "RX", "SUB MCU2"),
                new DeviceProfile("HDMI-TX", "HDP-EUB40-TX", "Buddy HDMI TX", "TX", "SUB MCU2"),
                new DeviceProfile("HDMI-RX", "HDP-EUB40-RX", "Buddy HDMI RX", "RX", "SUB MCU")
            };
        }
        public static DeviceProfile Profile(string model) { return Profiles().SingleOrDefault(x => x.Model == model); }
        public static DeviceProfile ProfileForName(string name) { return Profiles().SingleOrDefault(x => string.Equals(x.ProductName, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public sealed class FirmwarePackage
    {
        /// <summary>
        /// Limits are 32 MiB per decompressed entry, 64 MiB for the archive and for the entry
        /// total, and 64 KiB for the manifest.
        /// </summary>
        const int MaxEntry = 32 * 1024 * 1024, MaxArchive = 64 * 1024 * 1024, MaxManifest = 64 * 1024;
        /// <summary>
        /// Sizes and CRC as stated by the package's own central directory; Load checks the
        /// ZipArchive entries against these.
        /// </summary>
        private sealed class ZipRecord { public uint Crc; public int Length, CompressedLength; }
        public DeviceProfile Profile { get; private set; }
        public string MainVersion { get; private set; }
        public string SubVersion { get; private set; }
        public string Version { get { return MainVersion; } }
        public Firmware[] Components { get; private set; }
        public string SourcePath { get; private set; }
        public string Sha256 { get; private set; }

        public static FirmwarePackage Load(string path)
        {
            var full = Path.GetFullPath(path);
            byte[] archiveBytes;
            using (var input = new FileStream(full, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // 22 bytes is the smallest possible end-of-central-directory record, so anything
                // shorter cannot be a ZIP.
                if (input.Length < 22 || input.Length > MaxArchive) throw Invalid("The selected package is empty or too large.");
                archiveBytes = new byte[(int)input.Length];
                ReadExactly(input, archiveBytes);
            }
            // The raw directory is parsed first so that ZipArchive's reading of the archive can be
            // cross-checked entry by entry.
            var directory = ReadDirectory(archiveBytes);
            var bytes = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            using (var memory = new MemoryStream(archiveBytes, false))
            using (var archive = new ZipArchive(memory, ZipArchiveMode.Read))
            {
                if (archive.Entries.Count != 3) throw Invalid("Choose a Buddy PACKAGE .bin file containing two firmware images and upgrade.json.");
                long total = 0;
                foreach (var entry in archive.Entries)
                {
                    ZipRecord record;
                    if (!directory.TryGetValue(entry.FullName, out record) || entry.Length != record.Length || entry.CompressedLength != record.CompressedLength) throw Invalid("The package ZIP directory is inconsistent.");
                    int limit = entry.FullName == "upgrade.json" ? MaxManifest : MaxEntry;
                    // The manifest gets the small limit and images the large one. total adds
                    // decompressed sizes so the three together stay within 64 MiB.
                    if (entry.Length < 1 || entry.Length > limit || (total += entry.Length) > MaxArchive) throw Invalid("The package contains an invalid firmware size.");
                    var data = new byte[(int)entry.Length];
                    using (var import = entry.Open())
                    {
                        ReadExactly(import, data);
                        // Any byte left after the declared length means the stream decompressed to
                        // more than the directory claimed.
                        if (import.ReadByte() != -1) throw Invalid("A package entry exceeds its declared size.");
                    }
                    // CRC-32 over the decompressed bytes must equal the central-directory value.
                    if (Crc32(data) != record.Crc) throw Invalid("A firmware file failed its package checksum. Download the package again.");
                    bytes.Add(entry.FullName, data);
                }
            }
            byte[] manifestBytes;
            if (!bytes.TryGetValue("upgrade.json", out manifestBytes)) throw Invalid("The firmware package does not contain upgrade.json.");
            var obj = ReadObject(manifestBytes, "package manifest");
            // Only name and upgrade may appear; an unknown field rejects the package rather than
            // being ignored.
            KnownFields(obj, "name", "upgrade");
            var name = RequiredString(obj, "name");
            var profile = Bundle.ProfileForName(name);
            if (profile == null) throw Invalid("This package is for an unsupported product.");
            var upgrades = obj["upgrade"] as JArray;
            // Exactly two object entries: index 0 is the main controller image and index 1 the
            // video processor image.
            if (upgrades == null || upgrades.Count != 2 || upgrades.Any(x => !(x is JObject))) throw Invalid("The package must list exactly a main controller and a video processor update.");
            var components = new Firmware[2]; var selectedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < 2; i++)
            {
                var item = (JObject)upgrades[i];
                KnownFields(item, "id", "upgradeName");
                var file = RequiredString(item, "upgradeName");
                if (!SafeName(file) || !file.EndsWith(".bin", StringComparison.OrdinalIgnoreCase) || !selectedNames.Add(file)) throw Invalid("The package contains an invalid or repeated component name.");
                // TX packages expect ids 0 then 2, and RX packages expect 1 then 3.
                int expectedId = (profile.Role == "TX" ? 0 : 1) + i * 2;
                if (item["id"] == null || item["id"].Type != JTokenType.Integer || (long)item["id"] != expectedId) throw Invalid("The package update order or component selector is unsupported.");
                byte[] data;
                if (!bytes.TryGetValue(file, out data)) throw Invalid("A firmware component listed by the package is missing.");
                string kind = i == 0 ? "MCU_MAIN" : "MCU_SUB";
                var component = new Firmware(file, profile.Model, kind, 0, Firmware.Hash(data));
                component.Parse(data);
                // Parse has already bounds-checked every record, so this second pass can re-read
                // the same offsets with strict UTF-8 and repeated-field checks.
                ValidateMetadataJson(data);
                var metadata = component.Metadata[0];
                // Every metadata record must name the same firmware type; the remaining fields are
                // read from the first record only.
                if (component.Metadata.Any(x => (string)x["firmware_type"] != kind)) throw Invalid("A package component contains conflicting firmware types.");
                var product = RequiredString(metadata, "product_name");
                var expectedProduct = i == 0 ? profile.ProductName : (profile.Role == "TX" ? "2_GSV5K6_RISCV_TX" : "GSV5K6_RISCV_RX");
                if (product != expectedProduct || RequiredString(metadata, "firmware_type") != kind) throw Invalid("A package component does not match the selected product.");
                if (RequiredString(metadata, "chip_name") != (i == 0 ? "N32G435CB" : "W25X40C") || RequiredString(metadata, "hardware_info") != "V1.0") throw Invalid("This package targets an unsupported controller or hardware revision.");
                // mapped_chip_name must be present, must be a string and must be empty.
                if (RequiredString(metadata, "firmware_position") != "Default(self)" || RequiredString(metadata, "chip_attribute") != "Default(self)" || metadata["mapped_chip_name"] == null || metadata["mapped_chip_name"].Type != JTokenType.String || (string)metadata["mapped_chip_name"] != "") throw Invalid("This package uses an unsupported firmware target mapping.");
                var version = RequiredString(metadata, "software_info");
                // Accepts for example V1.2.3 or 1.2.3, with one to three digits per part.
                if (!Regex.IsMatch(version, @"^V?[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}$")) throw Invalid("A firmware component has an invalid version.");
                var baseName = RequiredString(metadata, "file_name");
                if (!file.StartsWith(baseName + "_", StringComparison.Ordinal) && file != baseName + ".bin") throw Invalid("A component filename does not match its firmware metadata.");
                // With kind MCU_MAIN, product HDP-EUB40C-TX and version V1.0.2, file_name must
                // start with MCU_MAIN_HDP-EUB40C-TX_ and end with _V1.0.2. The .bin name must then
                // be that base plus .bin, or that base followed by an underscore.
                if (!baseName.StartsWith(kind + "_" + product + "_", StringComparison.Ordinal) || !baseName.EndsWith("_V" + version.TrimStart('V'), StringComparison.Ordinal)) throw Invalid("A component filename identifies a different hardware target or version.");
                // The main image always gets 0. The sub image gets 2 only when its product name
                // starts with 2_, which is the TX case.
                component.Flag = i == 0 ? (byte)0 : (product.StartsWith("2_", StringComparison.Ordinal) ? (byte)2 : (byte)0);
                components[i] = component;
            }
            if (bytes.Keys.Any(x => x != "upgrade.json" && !selectedNames.Contains(x))) throw Invalid("The package contains an unlisted firmware image.");
            // Versions are stored without a leading V; Sha256 covers the whole archive file, not
            // the individual images.
            return new FirmwarePackage { Profile = profile, Components = components, SourcePath = full, Sha256 = Firmware.Hash(archiveBytes), MainVersion = VersionOf(components[0]), SubVersion = VersionOf(components[1]) };
        }

        static string VersionOf(Firmware f) { return RequiredString(f.Metadata[0], "software_info").TrimStart('V', 'v'); }
        /// <summary>
        /// Only rejects extra properties; required ones are checked separately by RequiredString.
        /// </summary>
        static void KnownFields(JObject obj, params string[] names) { if (obj.Properties().Any(x => !names.Contains(x.Name, StringComparer.Ordinal))) throw Invalid("This package uses a newer or unsupported manifest format. Obtain an updated Buddy Updater."); }
        /// <summary>
        /// The value must be a JSON string that is not blank, so numbers, nulls and whitespace-only
        /// strings all fail.
        /// </summary>
        static string RequiredString(JObject obj, string key) { var v = obj[key]; if (v == null || v.Type != JTokenType.String || string.IsNullOrWhiteSpace((string)v)) throw Invalid("The package metadata is missing " + key + "."); return (string)v; }
        static void ValidateMetadataJson(byte[] bytes) { int at = (int)U32(bytes, bytes.Length - 4); while (at < bytes.Length - 4) { int size = U16(bytes, at + 4); var item = new byte[size - 10]; Buffer.BlockCopy(bytes, at + 8, item, 0, item.Length); ReadObject(item, "firmware metadata"); at += size; } }
        /// <summary>
        /// Decodes with a throwing UTF-8 decoder and strips a leading BOM. A streaming pass then
        /// keeps one set of field names per open object to catch repeats, with nesting capped at
        /// 12. Only after that pass succeeds is the text parsed into a JObject.
        /// </summary>
        static JObject ReadObject(byte[] bytes, string label) {
            string text;
            try { text = new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF'); }
            catch (DecoderFallbackException) { throw Invalid("The " + label + " is not valid UTF-8."); }
            var stack = new Stack<HashSet<string>>();
            try {
                using (var reader = new JsonTextReader(new StringReader(text)) { MaxDepth = 12, DateParseHandling = DateParseHandling.None }) {
                    while (reader.Read()) {
                        if (reader.TokenType == JsonToken.StartObject) stack.Push(new HashSet<string>(StringComparer.Ordinal));
                        else if (reader.TokenType == JsonToken.EndObject) stack.Pop();
                        else if (reader.TokenType == JsonToken.PropertyName && !stack.Peek().Add((string)reader.Value)) throw Invalid("The " + label + " contains a repeated field.");
                    }
                }
                return JObject.Parse(text);
            }
            catch (JsonException) { throw Invalid("The " + label + " is not valid JSON."); }
        }
        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so it loops; a zero return before the
        /// buffer is full means the data ended early.
        /// </summary>
        static void ReadExactly(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read < 1) throw Invalid("The firmware package is incomplete.");
                offset += read;
            }
        }
        /// <summary>
        /// Requires a leading letter or digit, allows only letters, digits, underscore, dot and
        /// hyphen, disallows "..", and caps length at 200, so path separators cannot appear.
        /// </summary>
        static bool SafeName(string name) { return name != null && name.Length <= 200 && Regex.IsMatch(name, @"^[A-Za-z0-9][A-Za-z0-9_.-]*$") && name.IndexOf("..", StringComparison.Ordinal) < 0; }
        static InvalidDataException Invalid(string message) { return new InvalidDataException(message); }
        static ushort U16(byte[] b, int at) { return BitConverter.ToUInt16(b, at); }
        static uint U32(byte[] b, int at) { return BitConverter.ToUInt32(b, at); }
        /// <summary>
        /// Scans backwards for the end record over at most a 65535-byte comment, and accepts a
        /// signature only if its comment length reaches exactly the end of the file.
        /// </summary>
        static Dictionary<string, ZipRecord> ReadDirectory(byte[] b)
        {
            int eocd = -1;
            for (int at = b.Length - 22; at >= Math.Max(0, b.Length - 22 - 65535); at--)
                if (U32(b, at) == 0x06054b50 && at + 22 + U16(b, at + 20) == b.Length) { eocd = at; break; }
            // Both disk numbers must be zero, and the entries on this disk and in total must both
            // be 3.
            if (eocd < 0 || U16(b, eocd + 4) != 0 || U16(b, eocd + 6) != 0 || U16(b, eocd + 8) != 3 || U16(b, eocd + 10) != 3) throw Invalid("The selected file is not a supported Buddy firmware package.");
            uint directorySize = U32(b, eocd + 12), directoryAt = U32(b, eocd + 16);
            // The central directory must end exactly where the end record begins.
            if (directoryAt > int.MaxValue || directorySize > int.MaxValue || directoryAt + directorySize != eocd) throw Invalid("The package ZIP directory is invalid.");
            int cursor = (int)directoryAt;
            var result = new Dictionary<string, ZipRecord>(StringComparer.Ordinal);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var local = new List<Tuple<int, int>>();
            for (int index = 0; index < 3; index++)
            {
                if (cursor + 46 > eocd || U32(b, cursor) != 0x02014b50) throw Invalid("The package ZIP directory is incomplete.");
                int flags = U16(b, cursor + 8), method = U16(b, cursor + 10), nameSize = U16(b, cursor + 28), extra = U16(b, cursor + 30), comment = U16(b, cursor + 32);
                uint crc = U32(b, cursor + 16), compressed = U32(b, cursor + 20), length = U32(b, cursor + 24), local32 = U32(b, cursor + 42);
                // Only flag bits 3 (sizes in a data descriptor) and 11 (UTF-8 names) are allowed.
                // The method must be stored (0) or deflate (8), and the entry must start on disk
                // 0.
                if ((flags & ~0x0808) != 0 || (method != 0 && method != 8) || compressed > 64 * 1024 * 1024 || length > 32 * 1024 * 1024 || local32 > int.MaxValue || U16(b, cursor + 34) != 0 || cursor + 46 + nameSize + extra + comment > eocd) throw Invalid("The package ZIP format or component size is unsupported.");
                string name = Encoding.ASCII.GetString(b, cursor + 46, nameSize);
                if (!SafeName(name) || !names.Add(name) || (name != "upgrade.json" && !name.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))) throw Invalid("The package contains paths, repeated names or unsupported files.");
                int local32i = (int)local32;
                // The local header must lie before the directory, carry its own signature and
                // repeat the central flags and method.
                if (local32i + 30L > (long)directoryAt || U32(b, local32i) != 0x04034b50 || U16(b, local32i + 6) != flags || U16(b, local32i + 8) != method) throw Invalid("The package ZIP headers do not match.");
                // Data starts after the local header's own name and extra lengths, which may
                // differ from the central extra length.
                int lname = U16(b, local32i + 26), lextra = U16(b, local32i + 28); long data = local32i + 30L + lname + lextra, end = data + compressed;
                if (end > directoryAt || lname != nameSize || Encoding.ASCII.GetString(b, local32i + 30, lname) != name) throw Invalid("The package ZIP entry bounds are invalid.");
                // When bit 3 is set the local CRC and sizes live in a trailing descriptor, so they
                // are compared only when it is clear.
                if ((flags & 8) == 0) { if (U32(b, local32i + 14) != crc || U32(b, local32i + 18) != compressed || U32(b, local32i + 22) != length) throw Invalid("The package ZIP checksums or lengths disagree."); }
                // Spans are half-open [start, end), so entries that merely touch are allowed but
                // any shared byte is rejected.
                foreach (var other in local) if (local32i < other.Item2 && end > other.Item1) throw Invalid("The package contains overlapping ZIP entries.");
                local.Add(Tuple.Create(local32i, (int)end));
                result.Add(name, new ZipRecord { Crc = crc, Length = (int)length, CompressedLength = (int)compressed });
                cursor += 46 + nameSize + extra + comment;
            }
            // After three records the cursor must land exactly on the end record, so no trailing
            // directory bytes are allowed.
            if (cursor != eocd) throw Invalid("The package ZIP directory has extra records.");
            return result;
        }
        /// <summary>
        /// Standard ZIP CRC-32 in its reflected, bit-by-bit form: start from all ones, apply
        /// polynomial 0xEDB88320 and invert at the end. The input "123456789" gives 0xCBF43926.
        /// </summary>
        internal static uint Crc32(byte[] bytes) { uint crc = uint.MaxValue; foreach (byte b in bytes) { crc ^= b; for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; } return ~crc; }
    }
}
