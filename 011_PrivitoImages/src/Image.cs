/*
 * Base for all images. It holds the storage and chip family, offers type tests for the concrete
 * image kinds, and returns data blocks either relative to the image or shifted to absolute
 * addresses by a single image's bank offset. Load hands a path or storage to ImageLoader and
 * throws ImageParsingError when the loader returns null. ImageExtensions gives the bank number
 * used for an image and whether it may join a multi-bank image of a given family.
 */
using System.Collections.Generic;
using Privito.Common.Ihex;
using System.IO;
using Privito.Abstractions;

namespace Privito.Images
{
    public abstract class Image
    {
        public ImageStorage Storage { get; }
        public ChipFamily Family { get; }

        protected Image(ImageStorage storage, ChipFamily family)
        {
            // A null storage is accepted, as DanUptImage.Create uses. Any other storage must have
            // Direct byte order or ArgumentException is thrown.
            if (storage != null && storage.ByteOrder != ImageStorageByteOrder.Direct)
                throw new System.ArgumentException($"ImageStorage with {nameof(ImageStorageByteOrder.Direct)} byte order expected. Actual is {storage.ByteOrder}.");

            this.Storage = storage;
            this.Family = family;
        }

        public string FilePath => Storage?.FilePath;

        /// <summary>
        /// Size in whole KiB, truncated, so a 2,500-byte file gives 2. The file is queried on disk
        /// at every access.
        /// </summary>
        public long FileSize => new FileInfo(FilePath).Length / 1024;

        public virtual bool IsSingle => this is SingleImage;

        public virtual bool IsMultiple => this is MultipleImage;

        public bool IsFirmware => this is FirmwareImage;

        public bool IsBasic => this is DanImage && ((DanImage)this).BankType == BankType.Gen2ZeroBank;

        public bool IsUpt => this is UptImage;

        public bool IsIte => this is IteImage;

        public abstract ChipSide Side { get; }

        public IEnumerable<DataBlock> GetBlocksRelative(int size)
        {
            return GetBlocks(size, 0, false);
        }

        public IEnumerable<DataBlock> GetBlocksAbsolute(int size, int align)
        {
            return GetBlocks(size, align, true);
        }

        private IEnumerable<DataBlock> GetBlocks(int size, int align, bool absolute)
        {
            var blocks = Storage.GetBlocks(size, align);
            if (absolute)
            {
                // Only single images add a bank offset; other images add 0. For example, a block
                // at 0x100 in a bank at offset 0x20000 comes out at 0x20100.
                uint offset = (this is SingleImage ? ((SingleImage)this).BankOffset : 0);
                var list = new List<DataBlock>();
                foreach (var block in blocks)
                {
                    list.Add(new DataBlock(offset + block.Address, block.Data));
                }
                return list;
            }
            return blocks;
        }

        public static Image Load(string path) => Load(ImageStorage.Load(path));

        public static Image Load(ImageStorage storage)
        {
            var loader = new ImageLoader();
            return loader.Load(storage) ?? throw new ImageParsingError("Image not supported.");
        }

    }

    public static class ImageExtensions
    {
        /// <summary>
        /// IteImage is tested first and gets 255. A single image gives its bank number truncated to
        /// a byte. A multiple image gives 255 when IsHdbtGen3OrAPhy holds for the family, and 0
        /// otherwise. Anything else gives 0.
        /// </summary>
        public static byte BankNumberFromImage(this Image image, ChipFamily family)
        {
            if (image is IteImage)
                return 255;
            if (image is SingleImage si)
                return (byte)si.BankNumber;
            if (image is MultipleImage)
                return (family.IsHdbtGen3OrAPhy()) ? (byte)255 : (byte)0;
            return 0;
        }

        /// <summary>
        /// The same family always qualifies; a different family qualifies only when
        /// ImageCompatibility treats the pair as a special case.
        /// </summary>
        public static bool CanBeAddedToMultiBankOf(this Image image, ChipFamily family) =>
            image.Family == family || ImageCompatibility.IsCompatibiltySpecialCase(image.Family, family);
    }
}
