using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Abstractions
{
    public class BankInfo : IBank
    {
        public uint Number { get; set; }
        public BankType Type { get; set; }
        public IFirmware Firmware { get; set; } = FirmwareInfo.Empty;
        public uint StartAddress { get; set; }
        public uint SizeB { get; set; }
        public uint ParentBankNumber { get; set; }
        public ChipFamily Family { get; set; }
        public Checksum Checksum { get; set; } = Checksum.Empty;
        public uint UsedSpaceKB { get; set; }
        public bool IsConfigured { get; set; }

        // Fields of the key bank's extension word.
        public uint Setup { get; set; }
        public uint Board { get; set; }
        public uint Device { get; set; }
        public uint FileVersion { get; set; }

        /// <summary>
        /// Reads the bank table of a whole flash header: magic, version, size, active header
        /// address, bank count, then the entries.
        /// </summary>
        public static IEnumerable<BankInfo> ParseFlashHeader(byte[] header)
        {
            var count = ByteConverter.ToUInt32(header, 16);
            var table = new byte[header.Length - 20];
            System.Array.Copy(header, 20, table, 0, table.Length);
            return ParseFlashHeader(count, table);
        }

        /// <summary>
        /// Each entry is four big-endian words: family code (high half) and type code (low half),
        /// parent bank, start address, size. Banks are numbered from 1 in table order; bank 0 is the
        /// header itself.
        /// </summary>
        public static IEnumerable<BankInfo> ParseFlashHeader(uint count, byte[] table)
        {
            var banks = new List<BankInfo>();
            var reader = new ByteReader(table);
            for (uint i = 0; i < count; i++)
            {
                var id = reader.ReadUInt32();
                var family = ProductCodes.ParseFamily((byte)(id >> 16));
                banks.Add(new BankInfo
                {
                    Number = i + 1,
                    Family = family,
                    Type = BankTypeMapper.GetBankTypeByCode(family, (ushort)id),
                    ParentBankNumber = reader.ReadUInt32(),
                    StartAddress = reader.ReadUInt32(),
                    SizeB = reader.ReadUInt32(),
                });
            }
            return banks;
        }
    }
}
