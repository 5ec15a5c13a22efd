/*
 * Parses Intel HEX text into an ImageIhexStorage. ReadRecords lazily turns each line into an
 * IhexRecord after checking the leading colon and the checksum. ReadIhexFile walks those records
 * and keeps the current extended base address in a local that later data records are added to. It
 * collects the data blocks and the start address and hands them to the storage constructor. The
 * extension methods decode the address fields of the special records and turn a record back into a
 * text line, which IhexWriter prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Privito.Common.Ihex
{
    public static class IhexRecordExtensions
    {
        /// <summary>
        /// Reads the four data bytes big-endian: data 0x00 0x00 0x80 0x00 gives 0x00008000. Fewer
        /// than four data bytes throw IndexOutOfRangeException.
        /// </summary>
        public static uint StartLinearAddress(this IhexRecord record)
        {
            if (record.RecordType != IhexRecordType.StartLinearAddress)
                throw new Exception("Wrong record type");

            //Data bytes are EIP:  4 Byte (32 bit) address, which becomes EIP when loaded into 80x86 CPUs
            return ((uint)record.Data[0] << 24) | ((uint)record.Data[1] << 16) | ((uint)record.Data[2] << 8) | record.Data[3];
        }

        /// <summary>
        /// The two data bytes become bits 31-16 of the base. Data 0x00 0x08 gives 0x00080000, so a
        /// later data record at 0x1234 lands at 0x00081234.
        /// </summary>
        public static uint ExtendedLinearAddress(this IhexRecord record)
        {
            if (record.RecordType != IhexRecordType.ExtendedLinearAddress)
                throw new Exception("Wrong record type");

            // Data bytes are the two MOST significant bytes of the 32 bit Base Address
            return ((uint)record.Data[0] << 24) | ((uint)record.Data[1] << 16);
        }

        /// <summary>
        /// Shifting the first byte by 12 and the second by 4 equals the 16-bit segment times 16:
        /// segment 0x1200 gives 0x00012000.
        /// </summary>
        public static uint ExtendedSegmentAddress(this IhexRecord record)
        {
            if (record.RecordType != IhexRecordType.ExtendedSegmentAddress)
                throw new Exception("Wrong record type");

            //Data is the Base address of the next data, which is formed by linearly adding Segment value * 16 (*0x10)
            return ((uint)record.Data[0] << 12) | ((uint)record.Data[1] << 4);
        }

        /// <summary>
        /// Adds the record's 16-bit offset to the base taken from the most recent extended address
        /// record.
        /// </summary>
        public static uint FullAddress(this IhexRecord record, uint baseAddress)
        {
            return baseAddress + Convert.ToUInt32(record.Address);
        }

        /// <summary>
        /// RecordData already ends with the checksum, so printing every byte as two uppercase hex
        /// digits after the colon yields the full line that DeserializeIhexRecord accepts.
        /// </summary>
        public static string Serialize(this IhexRecord record)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(":");
            foreach (var b in record.RecordData)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }

    public class IhexReader
    {
        /// <summary>
        /// The path is set only after parsing succeeds, and the reader is disposed whether parsing
        /// returns or throws.
        /// </summary>
        public ImageIhexStorage ReadIhexFile(string path)
        {
            using (var reader = new StreamReader(path))
            {
                var ihexFile = ReadIhexFile(reader);
                ihexFile.SetPath(path);
                return ihexFile;
            }
        }

        public ImageIhexStorage ReadIhexFile(StreamReader reader)
        {
            //Processing records and filling temporary structures
            //DataRecords to List
            //ExtendedLinearAddress or ExtendedSegmentAddress to variable
            //StartLinearAddress to variable
            uint? startAddress = null;
            // Base for data records. It stays 0 until an extended linear or segment record
            // appears, and each such record replaces it for all data records that follow.
            uint extendedAddress = 0;
            var dataBlocks = new List<DataBlock>();
            foreach (var record in ReadRecords(reader))
            {
                switch (record.RecordType)
                {
                    case IhexRecordType.Data:
                        // Each data record becomes its own block; overlapping or adjacent blocks
                        // are merged later, when the storage builds its pages.
                        dataBlocks.Add(new DataBlock(record.FullAddress(extendedAddress), record.Data));                        
                        break;
                    case IhexRecordType.EndOfFile:
                        // End-of-file records are skipped, and reading goes on until the stream
                        // ends, so lines after one are still parsed.
                        break;
                    case IhexRecordType.ExtendedLinearAddress:
                        extendedAddress = record.ExtendedLinearAddress();
                        break;
                    case IhexRecordType.StartLinearAddress:
                        startAddress = record.StartLinearAddress();
                        break;
                    case IhexRecordType.ExtendedSegmentAddress:
                        extendedAddress = record.ExtendedSegmentAddress();
                        break;
                    default:
                        // Any other record type value aborts the whole read.
                        throw new Exception("Record type don't supported");
                }
            }

            //HexFile creation
            var result = new ImageIhexStorage(dataBlocks)
            {
                StartLinearAddress = startAddress
            };
            return result;
        }

        public IEnumerable<IhexRecord> ReadRecords(string path)
        {
            using (var reader = new StreamReader(path))
            {
                // ToList forces every line to be read while the reader is still open. The lazy
                // sequence would otherwise be enumerated after the using block had disposed the
                // reader.
                return ReadRecords(reader).ToList();
            }
        }

        /// <summary>
        /// Lines are read and parsed only as the caller enumerates. A bad line throws at that
        /// point, after the earlier records were already handed out.
        /// </summary>
        public IEnumerable<IhexRecord> ReadRecords(StreamReader stream)
        {
            while (!stream.EndOfStream)
            {
                var line = stream.ReadLine();
                yield return DeserializeIhexRecord(line);
            }
        }

        private IhexRecord DeserializeIhexRecord(string rawLine)
        {
            // An empty line also fails this check.
            if (!rawLine.StartsWith(":"))
                throw new Exception("Incorrect start code");

            var hexNumbers = ToHexNumberArray(rawLine.Substring(1));
            // The checksum is verified over every byte of the line before any field is trusted.
            if (!VerifyChecksum(hexNumbers))
                throw new Exception("Incorrect checksum");

            var recordType = (IhexRecordType)hexNumbers[3];
            var address = (ushort)((hexNumbers[1] << 8) | hexNumbers[2]);
            // Takes exactly the count given by the first byte, starting after the count, address
            // and type bytes, so the trailing checksum is left out. A count larger than the line
            // supplies throws IndexOutOfRangeException.
            var data = Enumerable.Range(4, hexNumbers[0]).Select(i => hexNumbers[i]).ToArray();
            return new IhexRecord(recordType, address, data);
        }

        private bool VerifyChecksum(byte[] hexNumbers)
        {
            // Sum runs in int and the cast keeps the low 8 bits. For :0300300002337A1E the bytes
            // add up to 0x100, whose low byte is 0, so the record is accepted.
            var sum = (byte)hexNumbers.Sum(x => x);
            return sum == 0;
        }

        private byte[] ToHexNumberArray(string line)
        {
            //string must contains even count of characters
            var res = Enumerable.Range(0, line.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(line.Substring(x, 2), 16)).ToArray();
            return res;
        }
    }
}
