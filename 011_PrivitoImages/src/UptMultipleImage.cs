/*
 * Treats one storage as a set of UPT images placed in banks 0x2000 apart. The constructor probes
 * each bank offset through an adapter over the shared storage and keeps a bank-tagged Gen3UptImage
 * for each bank where an image is detected. Checksum and firmware data come from the first
 * detected bank. CheckExisting detects the layout, and Create builds one from existing storage or
 * merges separate images into a new ImageIhexStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Ihex;
using Privito.Abstractions;

namespace Privito.Images
{
    public class UptMultipleImage : Gen3UptImage
    {
        /// <summary>
        /// Maps bank number to start offset: bank n starts at n * 0x2000, so bank 5 is at 0xA000.
        /// </summary>
        private static Dictionary<uint, uint> BankAddresses = new Dictionary<uint, uint>
        {
            { 0, 0x00000 },
            { 1, 0x02000 },
            { 2, 0x04000 },
            { 3, 0x06000 },
            { 4, 0x08000 },
            { 5, 0x0A000 },
            { 6, 0x0C000 },
            { 7, 0x0E000 },
        };

        private List<Gen3UptImage> _images = new List<Gen3UptImage>();

        public UptMultipleImage(ImageStorage storage, ChipFamily family)
            : base(storage, family)
        {
            foreach (var element in BankAddresses)
            {
                var innerStorage = new ImageStorageCutAdapter(Storage, 0xffff) { Offset = element.Value };
                if (UptImage.CheckExisting(innerStorage, family))
                {
                    var innerUpt = new Gen3UptImage(innerStorage, family);
                    // Set only after the inner image is parsed, so the adapter's size follows that
                    // image rather than the 0xffff passed in.
                    innerStorage.DataSize = innerUpt.DataSize;
                    innerUpt.SetBankNumber(element.Key);
                    _images.Add(innerUpt);
                }
            }
        }

        public IEnumerable<Gen3UptImage> InnerImages => _images;

        /// <summary>
        /// Returns the checksum of the first bank where a UPT image is detected, or Checksum.Empty
        /// when no bank matches.
        /// </summary>
        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            foreach (var element in BankAddresses)
            {
                var innerStorage = new ImageStorageCutAdapter(Storage, 0xffff) { Offset = element.Value };
                if (UptImage.CheckExisting(innerStorage, Family))
                {
                    return base.ParseChecksum(innerStorage);
                }
            }

            return Checksum.Empty;
        }

        /// <summary>
        /// Uses the same first-detected-bank rule as ParseChecksum, falling back to
        /// FirmwareInfo.Empty.
        /// </summary>
        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            foreach (var element in BankAddresses)
            {
                var innerStorage = new ImageStorageCutAdapter(Storage, 0xffff) { Offset = element.Value };
                if (UptImage.CheckExisting(innerStorage, Family))
                {
                    return base.ParseFirmware(innerStorage);
                }
            }

            return FirmwareInfo.Empty;
        }

        public static bool CheckExisting(ImageStorage storage, ChipFamily family)
        {
            var list = new List<bool>();
            var zeroBank = false;
            foreach (var element in BankAddresses)
            {
                var innerStorage = new ImageStorageAdapter(storage, 0xffff, ImageStorageByteOrder.AsIs) { Offset = element.Value };
                if (UptImage.CheckExisting(innerStorage, family))
                {
                    // Overwritten on each hit, so it ends up true only when the last detected bank
                    // is not bank 0.
                    zeroBank = element.Key != 0;
                    list.Add(true);
                }
            }

            // True for two or more detected banks, or for one detected bank other than 0; a lone
            // image at bank 0 gives false.
            return list.Count(x => x) > 1 || zeroBank;
        }

        public static UptMultipleImage Create(Dictionary<uint, Gen3UptImage> images)
        {
            if (images.Count == 0)
            {
                throw new Exception("Empty list of images.");
            }

            if (images.Values.GroupBy(x => x.Family).Count() > 1)
            {
                throw new Exception("Images of the same family expected.");
            }

            // Single cannot throw here, because the checks above leave exactly one family group.
            var family = images.Values.GroupBy(x => x.Family).Single().Key;

            var storage = new ImageIhexStorage();
            foreach (var image in images)
            {
                // Keys are byte offsets, not bank numbers: a block at 0x10 under key 0x4000 is
                // written at 0x4010, and the constructor finds inner images only at offsets listed
                // in BankAddresses.
                foreach (var element in image.Value.Storage.GetBlocks())
                {
                    ((ImageStorage)storage).SetData(element.Address + image.Key, element.Data);
                }
            }

            return new UptMultipleImage(storage, family);
        }

        public static UptMultipleImage Create(ImageStorage storage, ChipFamily family)
        {
            if (family.SupportsUptMultiple())
            {
                return new UptMultipleImage(storage, family);
            }

            throw new ArgumentException($"Could not create {nameof(UptMultipleImage)} for {family} family.");
        }

        public static bool TryCreate(ImageStorage storage, ChipFamily family, out UptMultipleImage image)
        {
            // Detection does not check family support, so Create can still throw for an
            // unsupported family.
            if (CheckExisting(storage, family))
            {
                image = Create(storage, family);
                return true;
            }

            image = null;
            return false;
        }
    }
}
