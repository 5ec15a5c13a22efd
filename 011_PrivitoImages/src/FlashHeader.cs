/*
 * Reads and writes the flash header block: a magic word, a format version, the header size, the
 * active header address and the bank count, then one 16-byte record per bank. Version-dependent
 * extras follow, and an active header is stored at its own address. Serialize lays all this out
 * through an ImageWriter into a new ImageIhexStorage, and Deserialize walks the same layout with
 * an ImageReader to fill this instance's read-only properties. Both rely on HeaderMininumLength
 * and CalculateHeaderSize, so the size field matches the layout, and the static Version*
 * predicates decide which extras a version carries. Lists such as the shared-flash update banks
 * and the virtual update GPIOs are computed on each read from the stored bitmaps and the active
 * header.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class FlashHeader
    {
        // 0xbaddc0de
        public const uint MagicNumberDefault = 0xbaddc0de;
        /// <summary>
        /// Both addresses are relative to the start of the header; CheckExisting adds its offset to
        /// each.
        /// </summary>
        private const uint MagicNumberAddress = 0x00000000;
        /// <summary>
        /// This is the active header address field, the fourth 32-bit word after magic, version and
        /// size.
        /// </summary>
        private const uint ActiveHeaderPointerAddress = 0x0000000c;

        public uint MagicNumber { get; private set; }
        public uint HeaderVersion { get; private set; }
        public uint HeaderSize { get; private set; }
        public uint ActiveHeaderAddress { get; private set; }
        public uint BanksCount { get; private set; }
        public BankInfo[] Banks { get; private set; }
        public ActiveHeader ActiveHeader { get; set; }
        /// <summary>
        /// Gives an empty sequence rather than null when no active header was parsed.
        /// </summary>
        public IEnumerable<uint> ActiveBanks => ActiveHeader?.ActiveBanksIndexes ?? Enumerable.Empty<uint>();

        /// <summary>
        /// True for any version other than 0.
        /// </summary>
        public bool AdditionalInfoExists => HeaderVersion != 0;
        public uint AdditionalInfoAddress { get; private set; }

        public bool SharedFlashInfoExists => HeaderVersion == 1 || HeaderVersion == 2;
        public uint SharedFlashMasterUptBitmap { get; private set; }
        public uint SharedFlashSlaveUptBitmap { get; private set; }
        /// <summary>
        /// The master list takes the second active bank index and the slave list takes the third;
        /// see GetSharedFlashUptBanks.
        /// </summary>
        public IEnumerable<uint> SharedFlashMasterUptBanks => GetSharedFlashUptBanks(SharedFlashMasterUptBitmap, 1);
        public IEnumerable<uint> SharedFlashSlaveUptBanks => GetSharedFlashUptBanks(SharedFlashSlaveUptBitmap, 2);

        /// <summary>
        /// Returns the fixed GPIO numbers used for virtual updates; VA41630 differs from the other
        /// families only in its first entry.
        /// </summary>
        public static IEnumerable<uint> GetVirtualUptGpios(ChipFamily family)
        {
            if (family == ChipFamily.VA41630)
            {
                return [ 11, 18, 19 ];
            }
            else
            {
                return [ 9, 18, 19 ];
            }
        }
        public uint VirtualUptGpioBitmap { get; private set; }
        public IEnumerable<uint> VirtualUptEnabledGpios => DeserializeBitmap(VirtualUptGpioBitmap);

        public uint Va7031I2cRate { get; private set; }
        public uint IramStartAddress { get; private set; }

        /// <summary>
        /// Optional content by version: versions 1 and 2 carry shared-flash bitmaps, version 2 adds
        /// a GPIO bitmap, versions 4 and 5 carry an I2C rate, and version 5 adds an IRAM start
        /// address.
        /// </summary>
        public static bool VersionExpectsActiveUptDefaults(uint version)
        {
            return version == 1 || version == 2;
        }

        /// <summary>
        /// Only these versions store an additional info address word after the bank table, and both
        /// Serialize and Deserialize branch on this.
        /// </summary>
        public static bool VersionHasAdditionalInfo(uint version)
        {
            return
                version == 1 ||
                version == 2 ||
                version == 5;
        }

        public static bool VersionSupportsSharedFlash(uint version)
        {
            return version == 1 || version == 2;
        }

        public static bool VersionSupportsVirtualUptGpios(uint version)
        {
            return version == 2;
        }

        public static bool VersionSupportsI2cRate(uint version)
        {
            return version == 4 || version == 5;
        }

        public static bool VersionSupportsIramStartAddress(uint version)
        {
            return version == 5;
        }

        /// <summary>
        /// Reports without throwing whether storage holds a header at offset. The first word must
        /// equal the magic, and so must the word at the address found in the active header pointer
        /// field, taken relative to offset. Any exception from storage access also gives false.
        /// </summary>
        public static bool CheckExisting(ImageStorage storage, uint offset = 0)
        {
            try
            {
                uint magic;
                if (!storage.TryGetUInt32(offset + MagicNumberAddress, out magic)) return false;
                if (magic != MagicNumberDefault) return false;

                uint address;
                if (!storage.TryGetUInt32(offset + ActiveHeaderPointerAddress, out address)) return false;
               
                uint magicActiveHeader;
                if (!storage.TryGetUInt32(offset + address, out magicActiveHeader)) return false;
                return magicActiveHeader == MagicNumberDefault;
            }
            catch { return false; }
        }

        /// <summary>
        /// Writes the fixed fields and the bank table in sequence from the storage start, then uses
        /// SetAddress to place the additional info block and the active header at their own
        /// addresses. Arguments the given version does not use are ignored, and null bank or GPIO
        /// lists write as 0.
        /// </summary>
        public static ImageIhexStorage Serialize(uint magicNumber, uint version, uint activeHeaderAddress, FlashHeaderBankInfo[] banks, ActiveHeader activeHeader, uint additionalInfoAddress = 0x0, IEnumerable<uint> masterUptBanks = null, IEnumerable<uint> slaveUptBanks = null, IEnumerable<uint> gpios = null, uint va7031I2cRate = 0, uint iramStartAddress = 0)
        {
            var result = new ImageIhexStorage();
            var writer = new ImageWriter(result);
            // This must match what Deserialize validates; for example, version 2 with three banks
            // gives 24 + 3 * 16 = 72.
            var headerSize = CalculateHeaderSize(version, banks.Count());
            
            writer.WriteUInt32(magicNumber);
            writer.WriteUInt32(version);
            writer.WriteUInt32(headerSize);
            writer.WriteUInt32(activeHeaderAddress);
            writer.WriteUInt32((uint)banks.Length);

            foreach (var bank in banks)
            {
                // Packs the family code into the upper 16 bits and the type code into the lower
                // 16; family 0x12 with type 0x3 gives 0x00120003.
                var bankId = (uint)bank.FamilyCode << 16 | bank.TypeCode;
                writer.WriteUInt32(bankId);
                writer.WriteUInt32(bank.ParentBank);
                writer.WriteUInt32(bank.StartAddress);
                writer.WriteUInt32(bank.Size);
            }

            // Version 0 ends the fixed part with a check word over the first headerSize - 4 bytes,
            // which are exactly the five fields and the bank table already written.
            if (version == 0)
            {
                // Takes the low byte of the byte sum and complements it. For example, a sum of
                // 0x1234 gives low byte 0x34 and complement 0xCB, so 0xCC is written after adding
                // one.
                var crc32 = unchecked((byte)~(byte)(result.GetData(0x0, headerSize - 4).Sum(x => x) & 0xFF));
                writer.WriteUInt32((uint)(crc32 + 1));
            }

            if (VersionHasAdditionalInfo(version))
            {
                // The address word is written even when it is 0, because it counts toward the
                // header size; 0 means no block follows.
                writer.WriteUInt32(additionalInfoAddress);

                if (additionalInfoAddress != 0)
                {
                    writer.SetAddress(additionalInfoAddress);

                    if (version == 1)
                    {
                        writer.WriteUInt32(SerializeBitmap(masterUptBanks));
                        writer.WriteUInt32(SerializeBitmap(slaveUptBanks));
                    }

                    if (version == 2)
                    {
                        // Version 2 starts its block with the magic word, and Deserialize requires
                        // it before reading the bitmaps.
                        writer.WriteUInt32(MagicNumberDefault);
                        writer.WriteUInt32(SerializeBitmap(masterUptBanks));
                        writer.WriteUInt32(SerializeBitmap(slaveUptBanks));
                        writer.WriteUInt32(SerializeBitmap(gpios));
                    }

                    if (version == 5)
                    {
                        writer.WriteUInt32(va7031I2cRate);
                        writer.WriteUInt32(iramStartAddress);
                    }
                }                    
            }
            
            // Version 4 has no address word, so its I2C rate takes that slot directly after the
            // bank table.
            if (version == 4)
            {
                writer.WriteUInt32(va7031I2cRate);
            }
            
            // With no active header nothing is written at activeHeaderAddress, and Deserialize
            // then creates one only if a word is readable there.
            if (activeHeader != null)
            {
                writer.SetAddress(activeHeaderAddress);
                activeHeader.Serialize(writer);
            }

            return result;
        }

        /// <summary>
        /// Reads the layout that Serialize writes, starting at the reader's initial position.
        /// Throws ImageParsingError if the first word differs from magic, the bank count is above
        /// 255, the size field does not fit the version, or a version 2 block lacks its magic.
        /// </summary>
        public void Deserialize(ImageStorage image, uint magic = MagicNumberDefault)
        {
            var reader = new ImageReader(image);

            MagicNumber = reader.ReadUInt32();
            if (MagicNumber != magic)
            {
                throw new ImageParsingError("Flash header is not detected.");
            }

            HeaderVersion = reader.ReadUInt32();
            HeaderSize = reader.ReadUInt32();
            ActiveHeaderAddress = reader.ReadUInt32();
            BanksCount = reader.ReadUInt32();

            // Capping the count before ReadBytes limits the bank buffer to 255 * 16 = 4080 bytes.
            if (BanksCount > 0xff)
            {
                throw new ImageParsingError($"Too many banks: {BanksCount}.");
            }
            
            var banksBuff = reader.ReadBytes(BanksCount * FlashHeaderBankInfo.BankInfoSize);
            Banks = BankInfo.ParseFlashHeader(BanksCount, banksBuff).ToArray();
            
            // This runs after the banks are parsed because the version 3 correction depends on
            // their families.
            ValidateHeaderSize();

            if (HeaderVersion == 0)
            {
                // Skips the version 0 check word without verifying it.
                reader.ReadUInt32();
            }
            
            if (VersionHasAdditionalInfo(HeaderVersion))
            {
                AdditionalInfoAddress = reader.ReadUInt32();
                if (AdditionalInfoAddress != 0)
                {
                    reader.SetAddress(AdditionalInfoAddress);
                    
                    if (HeaderVersion == 1)
                    {
                        // A version 1 block may be short; a missing word reads as an empty bitmap
                        // instead of failing.
                        SharedFlashMasterUptBitmap = reader.CanReadUInt32() ? reader.ReadUInt32() : 0;
                        SharedFlashSlaveUptBitmap = reader.CanReadUInt32() ? reader.ReadUInt32() : 0;
                    }
                    
                    if (HeaderVersion == 2)
                    {
                        if (reader.ReadUInt32() != MagicNumberDefault) throw new ImageParsingError("Additional info header not detected.");

                        SharedFlashMasterUptBitmap = reader.ReadUInt32();
                        SharedFlashSlaveUptBitmap = reader.ReadUInt32();
                        VirtualUptGpioBitmap = reader.ReadUInt32();
                    }
                    
                    if (HeaderVersion == 5)
                    {
                        Va7031I2cRate = reader.ReadUInt32();
                        IramStartAddress = reader.ReadUInt32();
                    }
                }
            }
            
            if (HeaderVersion == 4)
            {
                Va7031I2cRate = reader.ReadUInt32();
            }
                
            // The active header is optional and is parsed only if a 32-bit word can be read at its
            // address.
            reader.SetAddress(ActiveHeaderAddress);
            if (reader.CanReadUInt32())
            {
                ActiveHeader = new ActiveHeader();
                ActiveHeader.Deserialize(reader);
            }
        }

        private void ValidateHeaderSize()
        {
            // A version 3 header that claims 40 bytes and whose banks are all VA10820 is treated
            // as 36 bytes. It then passes the check below only with exactly one bank: 20 + 1 * 16
            // = 36.
            if (HeaderVersion == 3 && HeaderSize == 40 && Banks.Any())
            {
                if (Banks.All(x => x.Family == ChipFamily.VA10820))
                {
                    // this version reports wrong header size
                    HeaderSize = 36;
                }
            }
            
            // The size field must equal the version's fixed part plus 16 bytes per bank.
            if (HeaderSize != (HeaderMininumLength(HeaderVersion) + BanksCount * FlashHeaderBankInfo.BankInfoSize))
            {
                throw new ImageParsingError($"Invalid size of flash header field expected: {HeaderMininumLength(HeaderVersion) + BanksCount * FlashHeaderBankInfo.BankInfoSize} bytes actual: {HeaderSize}");
            }
        }

        /// <summary>
        /// This is the fixed part before the bank table. Version 3 has only the five leading words
        /// (20 bytes). The other versions handled here add one more word (the check word, the
        /// additional info address or the I2C rate), giving 24.
        /// </summary>
        public static int HeaderMininumLength(uint headerVersion)
        {
            return headerVersion == 3
                ? 20
                : 24;
        }

        public static uint CalculateHeaderSize(uint headerVersion, int banksCount)
        {
            // calculate only for the current headers
            var minimumLength = HeaderMininumLength(headerVersion);
            // Computed as long before the final cast to uint.
            long banksLength = banksCount * FlashHeaderBankInfo.BankInfoSize;
            return (uint)(minimumLength + banksLength);
        }
        
        /// <summary>
        /// When shared flash info exists and there are exactly three active bank indexes, the entry
        /// at activeIndex is included unless it is 0. The bitmap bits are then appended, and
        /// duplicates are removed keeping first occurrences. For active banks [1, 3, 4],
        /// activeIndex 1 and bitmap 0x14, the result is [3, 2, 4].
        /// </summary>
        private IEnumerable<uint> GetSharedFlashUptBanks(uint bitmap, int activeIndex)
        {
            var result = new List<uint>();

            if (SharedFlashInfoExists && ActiveBanks.Count() == 3)
            {
                var activeBank = ActiveBanks.ElementAt(activeIndex);
                if (activeBank != 0) result.Add(activeBank);
            }

            var banksFromBitmap = DeserializeBitmap(bitmap);
            result.AddRange(banksFromBitmap);

            return result.Distinct().ToArray();
        }

        /// <summary>
        /// Sets bit n for each number n, which is expected to be in 0..31; [0, 3] gives 9. A null
        /// sequence gives 0.
        /// </summary>
        private static uint SerializeBitmap(IEnumerable<uint> bits)
        {
            uint bitmap = 0;
            foreach (var bit in bits ?? Enumerable.Empty<uint>())
            {
                bitmap |= 1u << (int)bit;
            }
            return bitmap;
        }

        /// <summary>
        /// Yields the set bit positions in ascending order, recomputed on each enumeration; 9
        /// yields 0 and then 3.
        /// </summary>
        private static IEnumerable<uint> DeserializeBitmap(uint bitmap)
        {
            for (int i = 0; i < 32; i++)
            {
                if (((bitmap >> i) & 1) == 1)
                {
                    yield return (uint)i;
                }
            }
        }
    }
}
