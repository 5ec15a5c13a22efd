/*
 * Represents a whole A-PHY config image: a common header followed by files, each with its own
 * header and payload, placed at the offsets the common header lists. The constructor reads the
 * common header from storage, then opens each file through a big-endian ImageStorageAdapter
 * positioned at that file's offset; with no storage it builds one default file for the family.
 * Save first recomputes sizes, offsets and targets through UpdateHeaderFiles, then writes the
 * header at zero and each file at its offset. CommonHeader.Files and Files are paired by index, so
 * Files needs at least as many items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class APhyConfigImage : SingleImage
    {
        public APhyConfigCommonHeader CommonHeader { get; private set; }

        public List<APhyConfigFileImage> Files { get; } = new List<APhyConfigFileImage>();

        public IEnumerable<Checksum> FilesChecksums => Files.Select(i => (Checksum)i.FileHeader.PayloadCrc);

        public APhyConfigFilesOriginInfo FilesOriginInfo
        {
            get
            {
                // Counts files whose header has the DLL bit set; with no files the count is zero
                // and the result is NoneConverted.
                var convertedCount = Files.Where(i => i.FileHeader.IsDllFlag).Count();
                if (convertedCount == 0)
                {
                    return APhyConfigFilesOriginInfo.NoneConverted;
                }
                else if (convertedCount == Files.Count)
                {
                    return APhyConfigFilesOriginInfo.AllConverted;
                }
                else
                {
                    return APhyConfigFilesOriginInfo.SomeConverted;
                }
            }
        }

        public string FilesOriginInfoComment
        {
            get
            {
                var builder = new StringBuilder();
                // Each of the three FilesOriginInfo values sets a note, so the asterisk text is
                // always appended. With one flagged VA7044 file the result is "Files*:", "- VA7044
                // (API)", a blank line, then "* - all files were created using API editor".
                var asterisk = string.Empty;
                builder.Append("Files");
                if (FilesOriginInfo == APhyConfigFilesOriginInfo.AllConverted)
                {
                    asterisk = "all files were created using API editor";
                }
                else if (FilesOriginInfo == APhyConfigFilesOriginInfo.SomeConverted)
                {
                    asterisk = "only some files were created using API editor";
                }
                else if (FilesOriginInfo == APhyConfigFilesOriginInfo.NoneConverted)
                {
                    asterisk = "none of the files were created using API editor";
                }
                if (asterisk != string.Empty)
                {
                    builder.Append("*");
                }
                builder.AppendLine(":");
                foreach (var file in Files)
                {
                    builder.Append($"- {(file.Family == ChipFamily.Sensor ? "Sensor" : file.Family.ToString())}{(file.FileHeader.IsDllFlag ? " (API)" : string.Empty)}");
                    // Compared by reference, so the last file gets no trailing newline.
                    if (file != Files.Last())
                    {
                        builder.AppendLine();
                    }
                }
                if (asterisk != string.Empty)
                {
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.Append("* - " + asterisk);
                }
                return builder.ToString();
            }
        }

        protected APhyConfigImage(ImageStorage storage, ChipFamily family) : base(storage, family)
        {
            // Common header probably does not contain proper data to identify family.
            CommonHeader = APhyConfigCommonHeader.Create(family);

            if (Storage != null)
            {
                // The low 8 bits of the first 32-bit word are taken as the files count, which
                // sizes the read of the whole common header.
                var commonHeaderLength = APhyConfigCommonHeader.CalculateHeaderLength((byte)(storage.GetUInt32(0) & 0xff));

                var commonHeaderData = storage.GetData(0, commonHeaderLength);
                // Deserialize replaces the default entry that Create set up, so stored entries
                // take precedence over family defaults.
                CommonHeader.Deserialize(commonHeaderData);
            }

            foreach (var commonInfo in CommonHeader.Files)
            {
                var adapter = Storage == null ? null : new ImageStorageAdapter(Storage, ushort.MaxValue, ImageStorageByteOrder.BigEndian) { Offset = commonInfo.Offset };
                // Payload size is the entry size minus the eight-byte file header; without storage
                // the file image ignores it.
                var fileImage = new APhyConfigFileImage(adapter, commonInfo.Size - APhyConfigFileHeader.HeaderLength, family);
                fileImage.TargetOldI2cAddress = commonInfo.TargetOldI2cAddress;
                fileImage.TargetNewI2cAddress = commonInfo.TargetNewI2cAddress;
                fileImage.TargetId = commonInfo.TargetId;
                // For the sensor family, the register address size read from the file header is
                // overwritten with two bytes.
                if (family == ChipFamily.Sensor)
                {
                    fileImage.FileHeader.TargetRegAddressSize = APhyConfigTargetRegAddressSize.TwoBytes;
                }
                Files.Add(fileImage);
            }
        }

        public override BankType BankType => BankType.APhyConfig;

        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            return new APhyFirmwareInfo(Family);
        }

        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            return Checksum.Empty;
        }

        public static bool CheckExisting(ImageStorage storage, ChipFamily family)
        {
            // Reads only the first four bytes, enough for magic, version and count, before asking
            // for the full header length.
            if (!storage.TryGetData(0, sizeof(ushort) + 2, out var data))
            {
                return false;
            }
            
            if (!APhyConfigCommonHeader.TryParseFirstWord(data, out var magic, out _, out var filesCount))
            {
                return false;
            }

            var commonHeaderLength = APhyConfigCommonHeader.CalculateHeaderLength(filesCount);
            if (!storage.TryGetData(0, commonHeaderLength, out var headerData))
            {
                return false;
            }
            if (!APhyConfigCommonHeader.TryParse(headerData, out var header))
            {
                return false;
            }
            return header.Family == family;
        }

        public static APhyConfigImage Create(ImageStorage storage, ChipFamily family)
        {
            return new APhyConfigImage(storage, family);
        }

        /// <summary>
        /// Builds the image only when CheckExisting passes; otherwise image is null.
        /// </summary>
        public static bool TryCreate(ImageStorage storage, ChipFamily family, out APhyConfigImage image)
        {
            if (CheckExisting(storage, family))
            {
                image = Create(storage, family);
                return true;
            }

            image = null;
            return false;
        }

        public void Save(ImageStorage storage, bool optimize = false)
        {
            // Runs before Serialize so the header carries sizes and offsets that match the current
            // payloads.
            UpdateHeaderFiles(optimize);

            var headerData = CommonHeader.Serialize();
            storage.SetData(0, headerData);

            for (var i = 0; i < CommonHeader.Files.Length; i++)
            {
                var headerFile = CommonHeader.Files[i];
                var file = Files[i];

                // Each file is written through its own adapter whose Offset is the entry offset,
                // so the file sees its header at position zero.
                var adapter = new ImageStorageAdapter(storage, ushort.MaxValue, ImageStorageByteOrder.BigEndian) { Offset = headerFile.Offset };
                file.Save(adapter);
            }
        }

        /// <summary>
        /// Adjust CommonHeader Files Offsets, Sizes, also all TargetNewI2cAddress to proper values.
        /// </summary>
        public void UpdateHeaderFiles(bool optimize = false)
        {
            var headerFiles = CommonHeader.Files.Length;

            var arr = Enumerable.Range(0, headerFiles).Select(i => new { Info = CommonHeader.Files[i], File = Files[i] }).ToArray();

            foreach (var item in arr)
            {
                // Size counts the eight-byte file header plus the unaligned payload; alignment
                // only affects where the next file starts.
                item.Info.Size = APhyConfigFileHeader.HeaderLength + (uint)item.File.Payload.Length;

                item.Info.TargetOldI2cAddress = item.File.TargetOldI2cAddress;
                item.Info.TargetNewI2cAddress = item.File.TargetNewI2cAddress;
                item.Info.TargetId = item.File.TargetId;
            }

            // Files are packed right after the common header, which is always a multiple of four
            // bytes, so every offset stays 4-aligned. Example: payloads of 5 and 8 bytes give
            // sizes 13 and 16, both aligned to 16, with header 28 and offsets 28 and 44.
            var prevFileSizeAligned = APhyConfigCommonHeader.CalculateHeaderLength((byte)CommonHeader.Files.Length);
            foreach (var item in arr)
            {
                item.Info.Offset = prevFileSizeAligned;
                prevFileSizeAligned += item.Info.SizeAligned;
            }

            // Optimize image =>
            // for each file:
            //      it no input files are equal: leave it as it is;
            //      if input file equals to any file in output image: replace offset from this image to output image offset


            if (optimize)
            {
                for (var i = 0; i < arr.Length; i++)
                {
                    var target = arr[i];
                    // Only earlier files are candidates, and the first match wins.
                    for (var j = 0; j < i; j++)
                    {
                        var source = arr[j];

                        var sourceFileHeaderDatalLength = source.File.FileHeader.Serialize();
                        var sourceFileRawDataLength = source.File.Payload;

                        var targetFileHeaderLength = target.File.FileHeader.Serialize();
                        var targetFileRawDataLength = target.File.Payload;

                        // Files match when their serialized file headers, CRC included, and their
                        // payloads are byte-equal.
                        if (sourceFileHeaderDatalLength.SequenceEqual(targetFileHeaderLength) &&
                            sourceFileRawDataLength.SequenceEqual(targetFileRawDataLength))
                        {
                            target.Info.Offset = source.Info.Offset;
                            // Every later entry moves back by this file's aligned size. For
                            // example, three 16-byte files at 28, 44 and 60, where the second
                            // equals the first, end at 28, 28 and 44. Save then writes identical
                            // bytes twice at 28.
                            foreach (var nextItem in arr.Skip(i + 1))
                            {
                                nextItem.Info.Offset -= target.Info.SizeAligned;
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
}
