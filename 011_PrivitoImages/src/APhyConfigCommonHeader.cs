/*
 * Builds, reads and sizes the common header of an A-PHY config image. The header is a 2-byte
 * magic, a version byte and a file-count byte, followed by a 12-byte entry per file holding
 * offset, size, old and new I2C address and target id. Serialize and Deserialize mirror each other
 * field for field, and CalculateHeaderLength gives the byte count both rely on. TryParseFirstWord
 * reads only the first four bytes, so a caller can learn the count before fetching the rest.
 * TryParse then checks length and magic before running Deserialize, and turns any exception into
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;

namespace Privito.Images
{
    public class APhyConfigCommonHeader
    {
        public const ushort MagicNumber = 0xA7A7;

        public byte HeaderVersion { get; set; }

        public byte[] Serialize()
        {
            var bytes = new List<byte>();
            bytes.AddRange(ByteConverter.GetBytes(MagicNumber));
            bytes.Add(HeaderVersion);            
            bytes.Add((byte) Files.Length);

            foreach (var file in Files)
            {
                bytes.AddRange(ByteConverter.GetBytes(file.Offset));
                bytes.AddRange(ByteConverter.GetBytes(file.Size));
                bytes.Add(file.TargetOldI2cAddress);
                bytes.Add(file.TargetNewI2cAddress);
                bytes.AddRange(ByteConverter.GetBytes((ushort)file.TargetId));
            }

            return bytes.ToArray();
        }

        public void Deserialize(byte[] data)
        {
            var reader = new ByteReader(data);
            if (reader.ReadUInt16() != MagicNumber)
            {
                throw new ArgumentException("Failed to deserialize A-PHY config header. Magic number was not found.");
            }
            HeaderVersion = reader.ReadByte();
            // A zero count is rejected before any entry is read, so a deserialized header always
            // holds at least one file.
            var filesCount = reader.ReadByte();
            if (filesCount == 0)
            {
                throw new Exception($"Failed to deserialize A-PHY config header. Files count 0.");
            }

            var expectedHeaderLength = CalculateHeaderLength(filesCount);
            if (data.Length < expectedHeaderLength)
            {
                throw new Exception($"Failed to deserialize A-PHY config header. Expected minimum {expectedHeaderLength} bytes for {filesCount} files(s). Actual size: {data.Length} bytes.");
            }

            Files = new APhyConfigFileInfo[filesCount];
            for (var i = 0; i < filesCount; i++)
            {
                Files[i] = new APhyConfigFileInfo();
                Files[i].Offset = reader.ReadUInt32();
                Files[i].Size = reader.ReadUInt32();
                Files[i].TargetOldI2cAddress = reader.ReadByte();
                Files[i].TargetNewI2cAddress = reader.ReadByte();
                // Assigning the ushort goes through APhyConfigTargetId's implicit conversion,
                // which throws for a value not in its mapping table.
                Files[i].TargetId = reader.ReadUInt16();
            }
        }

        public static uint CalculateHeaderLength(byte filesCount)
        {
            // Four bytes of fixed fields plus twelve per entry; for 2 files this gives 4 + 2 * 12
            // = 28.
            var headerLength = sizeof(ushort) + 1 + 1;
            var infoLength = sizeof(uint) + sizeof(uint) + 1 + 1 + sizeof(ushort);
            return (uint)(headerLength + (filesCount * infoLength));
        }

        public static bool TryParseFirstWord(byte[] bytes, out ushort magic, out byte version, out byte filesCount)
        {
            magic = 0;
            version = 0;
            filesCount = 0;

            // Succeeds on any input of at least four bytes; the magic is returned but not compared
            // here.
            if (bytes.Length >= sizeof(ushort) + 1 + 1)
            {
                magic = ByteConverter.ToUInt16(bytes);
                version = bytes[sizeof(ushort)];
                filesCount = bytes[sizeof(ushort) + 1];
                return true;
            }

            return false;
        }

        public static bool TryParse(byte[] bytes, out APhyConfigCommonHeader header)
        {
            header = null;
            if (!TryParseFirstWord(bytes, out var magic, out _, out byte filesCount))
            {
                return false;
            }

            // A count claiming more entries than the buffer holds is turned into false here rather
            // than reaching Deserialize.
            if (bytes.Length < CalculateHeaderLength(filesCount))
            {
                return false;
            }

            if (magic != MagicNumber)
            {
                return false;
            }

            try
            {
                header = new APhyConfigCommonHeader();
                header.Deserialize(bytes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static APhyConfigCommonHeader Create(ChipFamily family)
        {
            var header = new APhyConfigCommonHeader();

            // Only ChipFamily.VA7031 changes the single default entry: both addresses become 40,
            // and id value 1 maps to ChipFamily.VA7031, port 0.
            if (family == ChipFamily.VA7031)
            {
                header.Files[0].TargetOldI2cAddress = 40;
                header.Files[0].TargetNewI2cAddress = 40;
                header.Files[0].TargetId = (APhyConfigTargetId)(ushort)1;
            }

            return header;
        }

        /// <summary>
        /// A new header starts with one default entry, which Create edits in place and Deserialize
        /// replaces.
        /// </summary>
        public APhyConfigFileInfo[] Files { get; set; } = new APhyConfigFileInfo[] { new APhyConfigFileInfo() };
        /// <summary>
        /// Fixed whatever the parsed data holds, so APhyConfigImage.CheckExisting matches only
        /// ChipFamily.VA7044.
        /// </summary>
        public ChipFamily Family => ChipFamily.VA7044;
    }
}
