using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BuddyUpdater {
    /// <summary>
    /// One component image of a package (main controller or video processor), held whole for
    /// transfer, with the metadata records the image carries at its end.
    /// </summary>
    public sealed class Firmware {
        public string File { get; private set; }
        public string Model { get; private set; }
        public string Kind { get; private set; }
        /// <summary>Target address of the image's first byte; data frames count from here.</summary>
        public int Address { get; private set; }
        public string Sha256 { get; private set; }
        public byte[] Data { get; private set; }
        public List<JObject> Metadata { get; private set; }
        /// <summary>Sent with the transfer's begin frame: 2 marks a "2_" video processor image.</summary>
        public byte Flag { get; set; }

        public Firmware(string file, string model, string kind, int address, string hash) { File = file; Model = model; Kind = kind; Address = address; Sha256 = hash; Metadata = new List<JObject>(); }

        /// <summary>SHA-256 as 64 lowercase hexadecimal digits.</summary>
        public static string Hash(byte[] bytes) {
            using (var sha = SHA256.Create()) {
                var text = new StringBuilder(64);
                foreach (byte b in sha.ComputeHash(bytes)) text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }

        /// <summary>
        /// The last four bytes give the little-endian offset of the first metadata record; the
        /// records follow each other up to those four bytes. A record stores its total size as a
        /// u16 at +4 and its JSON from +8 up to two bytes before its end.
        /// </summary>
        public void Parse(byte[] bytes) {
            if (bytes.Length < 14) throw new InvalidDataException("A firmware component is too short to carry metadata.");
            long at = BitConverter.ToUInt32(bytes, bytes.Length - 4);
            var records = new List<JObject>();
            while (at < bytes.Length - 4) {
                if (at + 8 > bytes.Length - 4) throw new InvalidDataException("A firmware component has a truncated metadata record.");
                int size = BitConverter.ToUInt16(bytes, (int)at + 4);
                if (size < 10 || at + size > bytes.Length - 4) throw new InvalidDataException("A firmware component has an invalid metadata record size.");
                try { records.Add(JObject.Parse(Encoding.UTF8.GetString(bytes, (int)at + 8, size - 10))); }
                catch (JsonException) { throw new InvalidDataException("A firmware component has unreadable metadata."); }
                at += size;
            }
            if (records.Count == 0) throw new InvalidDataException("A firmware component carries no metadata.");
            Metadata = records;
            Data = bytes;
        }
    }
}
