/*
 * Parses memory bank descriptions from three leaf layouts. BanksInfoDynamicLeaf walks a counted
 * list of variable-length bank records. BanksInfoFixedLeaf reads a 48-byte block of four sizes
 * followed by four firmware records. BanksInfoExtensionLeaf picks per-bank checksums out of a
 * 16-byte block. Both BanksInfo readers share one leaf address and differ only in size and layout.
 * Each produces BankInfo objects with used space converted from bytes to whole kilobytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Common.Bytes;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BanksInfoDynamicLeaf : Leaf
    {
        public BanksInfoDynamicLeaf() : base(LeafAddresses.BanksInfo, 255) { }
        protected override bool IsDynamicSize => true;
        public List<BankInfo> Banks
        {
            get
            {
                var reader = new ByteReader(Data);
                // The first byte is skipped and the second gives the number of bank records that
                // follow.
                reader.ReadByte();
                var numberOfBanks = reader.ReadByte();
                var banks = new List<BankInfo>();
                // Each record holds a bank number, a type code, 8 firmware bytes, a 4-byte used
                // size and a checksum of 1 or 4 bytes. A Upt record therefore takes 15 bytes and
                // any other type takes 18.
                for (int i = 0; i < numberOfBanks; i++)
                {
                    var bankNumber = reader.ReadByte();
                    var bankType = reader.ReadByte();
                    var bank = new BankInfo
                    {
                        Number = bankNumber,
                        Type = BankTypeMapper.GetGen3BankTypeByCode(bankType),
                    };
                    bank.Firmware = FirmwareInfo.Parse(reader.ReadBytes(8), FirmwareParsingContext.Standard);
                    // Integer division truncates, so 2047 bytes report as 1 KB and 1023 bytes as 0
                    // KB.
                    bank.UsedSpaceKB = reader.ReadUInt32() / 1024;
                    var checksumSize = bank.Type == BankType.Upt ? 1 : 4;
                    bank.Checksum = new Checksum(reader.ReadBytes(checksumSize));
                    banks.Add(bank);
                }
                return banks;
            }
        }
    }

    public class BanksInfoExtensionLeaf : Leaf
    {
        public BanksInfoExtensionLeaf() : base(LeafAddresses.BanksInfoExtension, 16) { }

        /// <summary>
        /// In the 16-byte block, bytes 0-3 are the FullHealthy checksum, bytes 4-7 are the
        /// FullDegraded checksum and byte 8 is the one-byte Upt checksum. Any other bank type
        /// throws ArgumentException.
        /// </summary>
        public Checksum GetChecksum(BankType bank)
        {
            switch (bank)
            {
                case BankType.Upt:
                    return new Checksum(new byte[] { Data[8] });
                case BankType.FullHealthy:
                    return new Checksum(Data.Take(4).ToArray());
                case BankType.FullDegraded:
                    return new Checksum(Data.Skip(4).Take(4).ToArray());
                default:
                    throw new ArgumentException($"Could not get checksum for bank type: {bank}");
            }
        }
    }

    /// <summary>
    /// The layout is four UInt32 sizes (FullDegraded, FullHealthy, Upt, Application) followed by
    /// four 8-byte firmware records in the same order. That is 16 + 32 = 48 bytes.
    /// </summary>
    public class BanksInfoFixedLeaf : Leaf
    {
        public BanksInfoFixedLeaf() : base(LeafAddresses.BanksInfo, 48) { }

        public IEnumerable<BankInfo> Banks
        {
            // This is an iterator, so CheckIsValid and the parsing run only when enumeration
            // starts, not when the property is read. They run again on each new enumeration.
            get
            {
                CheckIsValid();
                var dataReader = new ByteReader(Data);
                var fullDSize = dataReader.ReadUInt32() / 1024;
                var fullHSize = dataReader.ReadUInt32() / 1024;
                var uptSize = dataReader.ReadUInt32() / 1024;
                var applicationSize = dataReader.ReadUInt32() / 1024;
                var fullDFirmware = FirmwareInfo.Parse(dataReader.ReadBytes(8), FirmwareParsingContext.Standard);
                var fullHFirmware = FirmwareInfo.Parse(dataReader.ReadBytes(8), FirmwareParsingContext.Standard);
                // Only the Upt firmware record is parsed with the UPT parsing context; the other
                // three use Standard.
                var uptFirmware = FirmwareInfo.Parse(dataReader.ReadBytes(8), FirmwareParsingContext.UPT);
                var applicationFirmware = FirmwareInfo.Parse(dataReader.ReadBytes(8), FirmwareParsingContext.Standard);
                // A bank is yielded only if its firmware major version is above zero, so a zero
                // major version marks the bank as absent. Output order is banks 0, 1, 3, 4, not
                // the order of the data.
                if (applicationFirmware.Version.Major > 0)
                    yield return new BankInfo
                    {
                        Number = 0,
                        Type = BankType.Application,
                        UsedSpaceKB = applicationSize,
                        Firmware = applicationFirmware
                    };
                if (uptFirmware.Version.Major > 0)
                {
                    yield return new BankInfo
                    {
                        Number = 1,
                        Type = BankType.Upt,
                        UsedSpaceKB = uptSize,
                        Firmware = uptFirmware
                    };
                }
                // The second size and firmware record are reported as bank 3, FullHealthy.
                if (fullHFirmware.Version.Major > 0)
                {
                    yield return new BankInfo
                    {
                        Number = 3,
                        Type = BankType.FullHealthy,
                        UsedSpaceKB = fullHSize,
                        Firmware = fullHFirmware
                    };
                }
                // The first size and firmware record are reported as bank 4, FullDegraded.
                if (fullDFirmware.Version.Major > 0)
                {
                    yield return new BankInfo
                    {
                        Number = 4,
                        Type = BankType.FullDegraded,
                        UsedSpaceKB = fullDSize,
                        Firmware = fullDFirmware
                    };
                }
            }
        }
    }
}
