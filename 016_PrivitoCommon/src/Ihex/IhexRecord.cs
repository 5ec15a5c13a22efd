/*
 * Holds one Intel HEX record. At construction it assembles the record's wire bytes in RecordData:
 * count, address high byte, address low byte, type, data, and then a two's-complement checksum,
 * which Serialize prints as they stand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common.Ihex
{ 
    public class IhexRecord
    {
        public IhexRecord(IhexRecordType recordType, ushort address, byte[] data)
        {
            RecordType = recordType;
            Address = address;
            Data = data;
            RecordData = new List<byte>();
            RecordData.Add((byte)data.Length);
            RecordData.Add(Convert.ToByte((Address & 0xff00) >> 8));
            RecordData.Add(Convert.ToByte((Address & 0x00ff)));
            RecordData.Add((byte)RecordType);
            RecordData.AddRange(data);

            // The checksum covers everything before it, so it has to be appended last.
            Checksum = CalculateChecksumm(RecordData);
            RecordData.Add(Checksum);
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for more than 255 data bytes.
        /// </summary>
        public byte ByteCount => Convert.ToByte(Data.Length);
        public ushort Address { get; private set; }
        public IhexRecordType RecordType { get; private set; }
        public byte[] Data { get; private set; }
        public byte Checksum { get; private set; }
        public List<byte> RecordData { get; private set; }

        private byte CalculateChecksumm(IEnumerable<byte> data)
        {
            var sum = (byte)data.Sum(x => x);
            // Two's complement of the low byte of the sum. For 03 00 30 00 02 33 7A the low byte
            // is 0xE2, and 0xFF - 0xE2 + 1 gives 0x1E. A sum of 0 gives 0x100, which casts to 0.
            return (byte)(0xFF - sum + 1);
        }
    }
}
