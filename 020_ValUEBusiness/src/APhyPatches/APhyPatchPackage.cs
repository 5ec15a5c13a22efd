/*
 * Models a patch package: a header of file version, firmware version, chip and checksum, plus an
 * ordered list of table, offset and value records. The package converts to and from a line-based
 * key=value text file. Save recomputes the checksum before it serializes to ASCII. Load parses the
 * text and then throws if the stored checksum differs from one computed from the records. The
 * checksum is built from the records only, not from the header fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;

namespace ValUE.Business.APhyPatches
{
    /// <summary>
    /// Holds the fields of the [header] section. FileVersion stays 1 unless a fileversion line sets
    /// it.
    /// </summary>
    public class APhyPatchPackageHeader
    {
        public int FileVersion { get; set; } = 1;
        public FirmwareVersion FwVersion { get; set; }
        public ChipType Chip { get; set; }
        public Checksum Checksum { get; set; }
    }

    public class APhyPatchPackage
    {
        public APhyPatchPackageHeader Header { get; } = new APhyPatchPackageHeader();

        private List<APhyPatchRecord> _records = new List<APhyPatchRecord>();

        /// <summary>
        /// Appends in call order and returns the same package, so calls can be chained. A repeated
        /// table and offset pair is kept as a second record.
        /// </summary>
        public APhyPatchPackage AddRecord(byte tableId, ushort offset, uint value)
        {
            _records.Add(new APhyPatchRecord(tableId, offset) { Value = value });
            return this;
        }

        public IEnumerable<APhyPatchRecord> Records => _records;

        public void UpdateChecksum()
        {
            Header.Checksum = CalculateChecksum();
        }

        /// <summary>
        /// Throws when Header.Checksum compares unequal to a value freshly computed from the
        /// records, for example after a record was added since the last UpdateChecksum.
        /// </summary>
        public void ValidateChecksum()
        {
            var calculatedChecksum = CalculateChecksum();

            if (Header.Checksum != calculatedChecksum)
                throw new Exception("Invalid checksum.");
        }

        /// <summary>
        /// For each record, in list order, it appends the table id byte, then the byte forms of
        /// Offset and Value, and runs Crc32.Calculate over the whole buffer. Reordering the records
        /// therefore changes the checksum.
        /// </summary>
        private Checksum CalculateChecksum()
        {
            var bytes = new List<byte>();

            foreach (var record in _records)
            {
                bytes.Add(record.TableId);
                bytes.AddRange(ByteConverter.GetBytes(record.Offset));
                bytes.AddRange(ByteConverter.GetBytes(record.Value));
            }

            return new Checksum(ByteConverter.GetBytes(Crc32.Calculate(bytes.ToArray())));
        }

        /// <summary>
        /// Reads line by line and uses only lines that split into exactly two parts on '='. Section
        /// lines such as [header] and blank lines are skipped. Parsed records are appended to any
        /// records the package already holds.
        /// </summary>
        public void Deserialize(string content)
        {
            var sr = new StringReader(content);

            while (true)
            {
                var line = sr.ReadLine();
                if (line == null)
                    break;

                var tokens = line.Split('=');

                if (tokens.Length == 2)
                {
                    // Both sides are trimmed and lowercased, so key matching and the chip name
                    // lookup do not depend on case.
                    var key = tokens[0].Trim().ToLower();
                    var val = tokens[1].Trim().ToLower();

                    // A known header key sets its field and moves on to the next line. Any other
                    // key falls through and is parsed as a record.
                    switch (key)
                    {
                        case "fileversion":
                            // int.Parse throws FormatException on a non-numeric version, which
                            // aborts the whole load.
                            Header.FileVersion = int.Parse(val);
                            continue;
                        case "fwversion":
                            Header.FwVersion = new FirmwareVersion(val);
                            continue;
                        case "chip":
                            Header.Chip = (ChipType)Enum.Parse(typeof(ChipType), val, true);
                            continue;
                        case "checksum":
                            Header.Checksum = new Checksum(HexString.ToBytes(val));
                            continue;
                    }

                    // A record key is two hex numbers separated by a space. For example, "0a
                    // 0010=0000ff01" gives table 0x0A, offset 0x0010 and value 0x0000FF01. A key
                    // with no space throws IndexOutOfRangeException, non-hex text throws
                    // FormatException, and too large a number throws OverflowException.
                    var recordKeyTokens = key.Split(' ');
                    byte tableId = Convert.ToByte(recordKeyTokens[0], 16);
                    ushort offset = Convert.ToUInt16(recordKeyTokens[1], 16);
                    uint value = Convert.ToUInt32(val, 16);

                    var record = new APhyPatchRecord(tableId, offset) { Value = value };
                    _records.Add(record);
                }
            }
        }

        /// <summary>
        /// Writes the header section first, then one line per record, with table, offset and value
        /// as uppercase hex of fixed width (2, 4 and 8 digits), the form Deserialize reads back.
        /// The final Trim drops the trailing newline.
        /// </summary>
        public string Serialize()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"[header]");
            sb.AppendLine($"fileversion={Header.FileVersion}");
            sb.AppendLine($"fwversion={Header.FwVersion}");
            sb.AppendLine($"chip={Header.Chip}");
            sb.AppendLine($"checksum={Header.Checksum}");
            sb.AppendLine();
            sb.AppendLine($"[data]");

            foreach (var record in _records)
            {
                sb.AppendLine($"{record.TableId:X2} {record.Offset:X4}={record.Value:X8}");
            }

            return sb.ToString().Trim();
        }

        public void Save(string fileName)
        {
            // The checksum is refreshed first, so the value written matches the records being
            // written.
            UpdateChecksum();
            string content = Serialize();
            File.WriteAllText(fileName, content, Encoding.ASCII);
        }

        /// <summary>
        /// Records are parsed before ValidateChecksum runs, because the check recomputes the
        /// checksum from them.
        /// </summary>
        public static APhyPatchPackage Load(string path)
        {
            string content = File.ReadAllText(path, Encoding.ASCII);
            var package = new APhyPatchPackage();
            package.Deserialize(content);
            package.ValidateChecksum();
            return package;
        }
    }
}
