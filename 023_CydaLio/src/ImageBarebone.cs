/*
 * Loads an image file through ImageIhexStorage and wraps it as a single image that reads no
 * firmware info or checksum. Load first tries a full Image.Load on the same storage, only to learn
 * the family, side, bank and multiplicity. It then takes the page mask from settings or guesses it
 * from the first block address. Finally it wraps the storage in a big-endian adapter and builds
 * the image from that info. The bank can still be replaced after loading through SetBank.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;
using Privito.Images;
using ValUE.Common.Logging;
using System;
using System.Linq;

namespace CydaLio
{
    /// <summary>
    /// Carries what GetImageInfo learned; when parsing fails, all properties keep their default
    /// values, so Bank is 0 and IsMultiple is false.
    /// </summary>
    public class ImageInfo
    {
        public ChipFamily Family { get; set; }
        public ChipSide Side { get; set; }
        public uint Bank { get; set; }
        public bool IsMultiple { get; set; }
    }

    public class ImageBarebone : SingleImage
    {
        private uint _bankNumber;

        public ImageBarebone(ImageStorage storage, ImageInfo info) : base(storage, info.Family)
        {
            Side = info.Side;
            SetBank(info.Bank);
            IsMultiple = info.IsMultiple;
            // The bank type is fixed here, whatever the parsed image reported.
            BankType = BankType.Continuously;
        }

        public override ChipSide Side { get; }
        public override BankType BankType { get; }

        public override bool IsMultiple { get; }

        public override bool IsSingle => !IsMultiple;

        public override uint BankNumber => _bankNumber;

        public void SetBank(uint bankNumber)
        {
            _bankNumber = bankNumber;
        }

        /// <summary>
        /// Returns an empty value without reading storage, so no firmware info is taken from the
        /// image.
        /// </summary>
        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            return FirmwareInfo.Empty;
        }

        /// <summary>
        /// Accepts any firmware, since nothing was parsed to check.
        /// </summary>
        protected override void ValidateFirmware(FirmwareInfo firmware)
        {
        }

        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            return Checksum.Empty;
        }

        /// <summary>
        /// The order matters: the raw storage is parsed for info before it is wrapped, and the
        /// adapter, not the raw storage, becomes the image's storage.
        /// </summary>
        public static ImageBarebone Load(string imageFileName)
        {
            var storage = ImageIhexStorage.Load(imageFileName);
            var info = GetImageInfo(storage);
            // A page mask set in settings wins; the guess is used only when the setting is null.
            var pageMask = CydaLioSettings.Current.PageMask ?? GuessPageMask(storage);
            var imageStorageAdapter = new ImageStorageAdapter(storage, pageMask, ImageStorageByteOrder.BigEndian);
            return new ImageBarebone(imageStorageAdapter, info);
        }

        private static ImageInfo GetImageInfo(ImageIhexStorage storage)
        {
            Image image = null;
            try
            {
                // Any failure here is logged at debug level and swallowed, so Load still succeeds
                // with default ImageInfo.
                image = Image.Load(storage);
            }
            catch (Exception ex)
            {
                Logs.Default.Debug("Failed to get image info.", ex);
            }

            if (image == null)
            {
                return new ImageInfo();
            }

            // Fallback bank for images that are not a SingleImage: 0xFF for families where
            // IsHdbtGen3 is true, otherwise 0.
            var defaultBankNumber = image.Family.IsHdbtGen3() ? 0xFF : (uint)0;

            return new ImageInfo
            {
                Family = image.Family,
                Side = image.Side,
                Bank = (image as SingleImage)?.BankNumber ?? defaultBankNumber,
                IsMultiple = image.IsMultiple
            };
        }
        private static ushort GuessPageMask(ImageIhexStorage storage)
        {
            // Picks the mask from the first block's address: a first block at 0x08000000 gives
            // 0x3F, while one at 0x00000000 or exactly 0x04000000 gives 0x03FF; First throws if
            // the storage has no blocks.
            return storage.GetBlocks().First().Address > 0x04000000 ? (ushort)0x3F : (ushort)0x03FF;
        }
    }
}
