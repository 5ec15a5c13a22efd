/*
 * Reads an Ares-family firmware image from an ImageStorage. It finds the firmware version by
 * scanning for a four-byte marker, reads a stored checksum and an optional UPT section through
 * pointer words near the top of the image, and recomputes a CRC over both to compare with that
 * checksum. Multi-byte words are stored big-endian, so each read reverses four bytes before
 * BitConverter turns them into a uint on a little-endian host. The static CheckExisting recognises
 * the format before any instance is built.
 */
using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class AyalonImage : FirmwareImage
    {
        public AyalonImage(ImageStorage storage)
            : base(storage, ChipFamily.Ares)
        { }

        /// <summary>
        /// The cast throws InvalidCastException when Firmware is not an AyalonFirmwareInfo.
        /// </summary>
        public ChipType ChipType => ((AyalonFirmwareInfo)Firmware).ChipType;

        private static byte[] MAGIC_DATA = { 0x12, 0x34, 0xFE, 0xDC };
        private static readonly uint MagicNumber = 0xdeadbeef;
        private static readonly uint MagicNumberBasePosition = 0x300;
        private static readonly uint MagicNumberFullPosition = 0x20300;

        /// <summary>
        /// The UPT section ends where the checksum word starts: UptEndAddress equals
        /// ChecksumAddress, so UPT data never includes the checksum.
        /// </summary>
        private static readonly uint UptStartPtrAddress = 0x1FFF0;
        private static readonly uint UptEndAddress = 0x1FFF4;

        private static readonly uint ImageStartPtrAddress = 0x30c;
        private static readonly uint ImageEndPtrAddress = 0x320;

        private static readonly uint ChecksumAddress = 0x1FFF4;

        /// <summary>
        /// A UPT start pointer of zero or all ones means there is no section, and a read that
        /// throws also gives false.
        /// </summary>
        public bool UptSectionIsExist
        {
            get
            {
                try
                {
                    var uptStartAddress = BitConverter.ToUInt32(
                         Storage.GetData(UptStartPtrAddress, 4).Reverse().ToArray(), 0);
                    return (uptStartAddress != 0xFFFFFFFF) && (uptStartAddress != 0);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Walks the storage in 128-byte-aligned blocks, four bytes at a time, looking for
        /// MAGIC_DATA, and parses the word right after a hit as the firmware version. A following
        /// word of all zeros or all ones is skipped and the scan goes on, so a later marker can
        /// still supply the version. If no block yields one, ImageParsingError is thrown.
        /// </summary>
        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            var alignment = 128;
            foreach (var block in storage.GetBlocks(alignment))
            {
                byte[] tmp = new byte[4];
                for (long i = 0; i < block.Length; i += 4)
                {
                    Buffer.BlockCopy(block.Data, (int)i, tmp, 0, 4);
                    if (tmp.SequenceEqual(MAGIC_DATA))
                    {
                        // tmp is reused, so after this copy it holds the candidate version word
                        // and no longer the marker.
                        Buffer.BlockCopy(block.Data, (int)i + 4, tmp, 0, 4);
                        var zz = ByteConverter.ToUInt32(tmp);
                        if ((zz != 0) && (zz != 0xFFFFFFFF))
                            return FirmwareInfo.Parse(tmp);
                    }
                }
            }
            throw new ImageParsingError("Could not find FW Version");
        }

        /// <summary>
        /// Images older than FW_30_9_1 get Checksum.Empty. Newer ones store the checksum big-endian
        /// at ChecksumAddress, so the bytes are reversed into the host order that CheckValid
        /// compares against.
        /// </summary>
        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            if (Firmware.Version < FirmwareVersion.FW_30_9_1)
                return Checksum.Empty;
            else
                return new Checksum(
                    Storage.GetData(ChecksumAddress, 4).Reverse().ToArray()
                    );
        }

        public byte[] GetUptSectionData()
        {
            if (UptSectionIsExist)
            {
                // Only the low 16 bits of the pointer are used, as a count of 32-bit words. For
                // example, stored bytes 00 00 40 00 read as 0x4000, times 4 gives start 0x10000,
                // and the length is 0x1FFF4 - 0x10000 = 0xFFF4 bytes.
                var uptStartAddress = (BitConverter.ToUInt32(
                    Storage.GetData(UptStartPtrAddress, 4).Reverse().ToArray(), 0) & 0xFFFF) * 4;
                return Storage.GetData(uptStartAddress, UptEndAddress - uptStartAddress);
            }
            else return null;
        }

        /// <summary>
        /// Returns true or false as the recomputed CRC matches Checksum or not, and null when any
        /// step throws. The CRC runs over byte-swapped 32-bit words from address 0 up to the image
        /// end pointer. When a UPT section exists, the CRC continues over its byte-swapped words,
        /// seeded with the first result.
        /// </summary>
        public bool? CheckValid()
        {
            try
            {
                var imageBaseAddress = BitConverter.ToUInt32(
                    Storage.GetData(ImageStartPtrAddress, 4).Reverse().ToArray(), 0);
                // The end pointer is masked to its low 22 bits and used as the byte length read
                // from address 0.
                var imageEndAddress = BitConverter.ToUInt32(
                    Storage.GetData(ImageEndPtrAddress, 4).Reverse().ToArray(), 0) & 0x3FFFFF;

                byte[] imageData = Storage.GetData(0, imageEndAddress);
                ByteConverter.Reverse32BitWords(imageData);
                var calculatedCrc = Crc32.Calculate(0, imageData);
                
                if (UptSectionIsExist)
                {
                    byte[] uptData = GetUptSectionData();
                    ByteConverter.Reverse32BitWords(uptData);
                    calculatedCrc = Crc32.Calculate(calculatedCrc, uptData);
                }

                // GetBytes yields host-order bytes, the same order ParseChecksum produced by
                // reversing the stored checksum.
                byte[] calculatedCrcBytes = BitConverter.GetBytes(calculatedCrc);
                var checksum = Checksum;
                return calculatedCrcBytes.SequenceEqual(checksum.Data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the same marker scan as ParseFirmware but does not check the following word, so any
        /// occurrence counts.
        /// </summary>
        private static bool IsExistAyalonMagickNumber(ImageStorage storage)
        {
            var alignment = 128;
            foreach (var block in storage.GetBlocks(alignment))
            {
                byte[] tmp = new byte[4];
                for (long i = 0; i < block.Length; i += 4)
                {
                    Buffer.BlockCopy(block.Data, (int)i, tmp, 0, 4);
                    if (tmp.SequenceEqual(MAGIC_DATA))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the base position; if that read fails or throws, falls back to the full-image position. Any
        /// other failure returns false.
        /// </summary>
        public static bool CheckExisting(ImageStorage storage)
        {
            try
            {
                byte[] bytes = null;
                try
                {
                    if (storage.TryGetData(MagicNumberBasePosition, 4, out bytes))
                    {
                        if (CheckMagicNumber(bytes))
                            return true;

                        // The base-position word was readable but did not match, so a scan for
                        // MAGIC_DATA decides the result and the full-image position is not tried.
                        return IsExistAyalonMagickNumber(storage);
                    }
                }
                catch
                {
                }

                if (!storage.TryGetData(MagicNumberFullPosition, 4, out bytes))
                    return false;

                return CheckMagicNumber(bytes);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the four bytes as big-endian before comparing them with MagicNumber.
        /// </summary>
        private static bool CheckMagicNumber(byte[] bytes)
        {
            return BitConverter.ToUInt32(bytes.Reverse().ToArray(), 0) == MagicNumber;
        }
    }
}
