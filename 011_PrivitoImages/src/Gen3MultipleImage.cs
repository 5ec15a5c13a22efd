/*
 * Reads a Gen3 flash image that a flash header divides into numbered banks of application, UPT or
 * APHY type. The header sits at offset 0, or at InternalRomOffset when ROM firmware comes before
 * it. HasRomFw decides this once, and GlobalImageOffset adds the shift to every bank start. Bank
 * numbers are 1-based positions in the header's bank list, so bank n reads Banks[n - 1]. The
 * static CheckExisting probes both header positions, and Create writes a header plus single-bank
 * images into one new ImageIhexStorage.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class Gen3MultipleImage : MultipleImage
    {
        /// <summary>
        /// This is the second place a flash header is looked for when none is found at offset 0.
        /// </summary>
        protected static readonly uint InternalRomOffset = 0x40000; //256KB

        /// <summary>
        /// Cached after the first HasRomFw read; null means not yet checked.
        /// </summary>
        private bool? _hasRomFw;
        /// <summary>
        /// Created on first access and then reused, so it keeps the GlobalImageOffset that applied
        /// at that moment.
        /// </summary>
        private FlashHeaderImage _flashHeader;

        public Gen3MultipleImage(ImageStorage storage, ChipFamily family)
            : base(storage, family)
        { }

        protected override IEnumerable<uint> PossibleBankNumbers
        {
            get
            {
                return Enumerable.Range(1, (int)FlashHeaderImage.BanksCount).Select(x => (uint)x);
            }
        }

        protected override bool BankExists(uint bank)
        {
            // Bank n is the n-th header entry, so 0 or a number above BanksCount makes the index
            // fail.
            var bankInfo = FlashHeaderImage.Banks.ToArray()[bank - 1];
            var storage = new ImageStorageAdapter(Storage)
            {
                Offset = bankInfo.StartAddress + GlobalImageOffset,
            };
            if (bankInfo.Type == BankType.ApplicationFw)
            {
                // IoPhoenix00 and IoPhoenix01 application banks are probed as IoPhoenixBootLoader
                // firmware; other families keep their own.
                var chipFamily = (Family == ChipFamily.IoPhoenix00 || Family == ChipFamily.IoPhoenix01 ? ChipFamily.IoPhoenixBootLoader : Family);
                return FirmwareImage.CheckExisting(storage, chipFamily);
            }
            else if (bankInfo.Type == BankType.Upt)
            {
                return UptImage.CheckExisting(storage, Family);
            }
            else if (bankInfo.Type == BankType.APHY)
            {
                return APhyConfigImage.CheckExisting(storage, Family);
            }
            // Bank types other than application, UPT and APHY count as absent.
            return false;
        }

        protected override SingleImage LoadBankImage(ImageStorage storage, uint bank)
        {
            // The bank is cut to its header window, built as the image type its header entry
            // names, and tagged with its bank number. Other types throw.
            var cutAdapter = new ImageStorageCutAdapter(storage)
            {
                Offset = GetBankOffset(bank),
                DataSize = GetBankSize(bank),
            };
            SingleImage image;
            var bankType = GetBankType(bank);
            if (bankType == BankType.ApplicationFw)
            {
                var chipFamily = (Family == ChipFamily.IoPhoenix00 || Family == ChipFamily.IoPhoenix01 ? ChipFamily.IoPhoenixBootLoader : Family);
                image = FirmwareImage.Create(cutAdapter, chipFamily);
            }
            else if (bankType == BankType.Upt)
            {
                image = UptImage.Create(cutAdapter, Family);
            }
            else if (bankType == BankType.APHY)
            {
                image = APhyConfigImage.Create(cutAdapter, Family);
            }
            else
            {
                throw new System.Exception($"Bank type {bankType} is not supported by GEN3 Multiple Image");
            }
            image.SetBankNumber(bank);
            return image;
        }

        protected BankType GetBankType(uint bank)
        {
            return FlashHeaderImage.Banks.ToArray()[bank - 1].Type;
        }

        /// <summary>
        /// Bank 0 stands for the flash header itself, at offset 0. Other banks start at
        /// StartAddress plus any ROM shift; for example, StartAddress 0x1000 with ROM firmware
        /// present gives 0x41000.
        /// </summary>
        protected uint GetBankOffset(uint bank)
        {
            return bank == 0
                ? 0
                : FlashHeaderImage.Banks.ToArray()[bank - 1].StartAddress + GlobalImageOffset;
        }

        /// <summary>
        /// Bank 0 is HeaderSize bytes long, and other banks use their header SizeB.
        /// </summary>
        protected uint GetBankSize(uint bank)
        {
            return bank == 0
                ? FlashHeaderImage.HeaderSize
                : FlashHeaderImage.Banks.ToArray()[bank - 1].SizeB;
        }

        public bool HasRomFw
        {
            get
            {
                if (!_hasRomFw.HasValue)
                    _hasRomFw = FlashHeaderImage.CheckExisting(Storage, Gen3MultipleImage.InternalRomOffset);
                return _hasRomFw.Value;
            }
        }

        /// <summary>
        /// 0x40000 when ROM firmware sits before the flash header, otherwise 0.
        /// </summary>
        protected uint GlobalImageOffset => HasRomFw ? Gen3MultipleImage.InternalRomOffset : 0;

        public FlashHeaderImage FlashHeaderImage
        {
            get
            {
                // The header is read through a view shifted by GlobalImageOffset, which is why
                // bank start addresses get that offset added elsewhere.
                if (_flashHeader == null)
                    _flashHeader = new FlashHeaderImage(
                        new ImageStorageAdapter(Storage) { Offset = GlobalImageOffset }, 0xBADDC0DE);
                return _flashHeader;
            }
        }

        /// <summary>
        /// Accepts the storage when the header test passes at offset 0 or, failing that, at
        /// InternalRomOffset.
        /// </summary>
        public static bool CheckExisting(ImageStorage storage, ChipFamily family)
        {
            if (!CheckStorage(storage, family))
            {
                return CheckStorage(new ImageStorageAdapter(storage) { Offset = InternalRomOffset }, family);
            }
            return true;
        }

        /// <summary>
        /// A header must exist, and then the storage passes if any one bank passes its own probe:
        /// an application bank as firmware of the family, or a UPT bank as a UPT image. Bank views
        /// use StartAddress alone because the storage given is already shifted when probing at the
        /// ROM offset.
        /// </summary>
        private static bool CheckStorage(ImageStorage storage, ChipFamily family)
        {
            if (!FlashHeaderImage.CheckExisting(storage))
            {
                return false;
            }
            var flashHeader = new FlashHeaderImage(storage, 0xBADDC0DE);
            return flashHeader.Banks.Any(bankInfo =>
            {
                var bankStorage = new ImageStorageAdapter(storage) { Offset = bankInfo.StartAddress };
                if (bankInfo.Type == BankType.ApplicationFw)
                {
                    // For IoPhoenixBootLoader, an application bank fails in two cases: every UPT
                    // bank is Generic or IoPhoenix00 with at least one IoPhoenix00, or the same
                    // holds with IoPhoenix01. For example, UPT families IoPhoenix00 and Generic
                    // give 1 + 1 = 2, the total, so the bank fails. IoPhoenix00 with IoPhoenix01
                    // matches neither rule, so the firmware check runs.
                    if ((family == ChipFamily.IoPhoenixBootLoader))
                    {
                        var uptBanks = flashHeader.Banks.Where(x => x.Type == BankType.Upt);
                        if (uptBanks.Any())
                        {
                            var uptCountForPhoenix00 = 0;
                            var uptCountForPhoenix01 = 0;
                            var uptCountForGeneric = 0;
                            foreach (var uptBankinfo in uptBanks)
                            {
                                ChipFamily uptFamily;
                                // The return value is not used; whatever family the out parameter
                                // holds is counted.
                                Gen3UptImage.TryParseFamily(new ImageStorageAdapter(storage) { Offset = uptBankinfo.StartAddress }, out uptFamily);
                                if (uptFamily == ChipFamily.Generic)
                                    uptCountForGeneric += 1;
                                else if (uptFamily == ChipFamily.IoPhoenix00)
                                    uptCountForPhoenix00 += 1;
                                else if (uptFamily == ChipFamily.IoPhoenix01)
                                    uptCountForPhoenix01 += 1;
                            }
                            if (uptCountForPhoenix00 > 0 && uptCountForPhoenix00 + uptCountForGeneric == uptBanks.Count())
                                return false;
                            if (uptCountForPhoenix01 > 0 && uptCountForPhoenix01 + uptCountForGeneric == uptBanks.Count())
                                return false;
                        }
                    }
                    return FirmwareImage.CheckExisting(bankStorage, family);
                }
                else if (bankInfo.Type == BankType.Upt)
                {
                    return UptImage.CheckExisting(bankStorage, family);
                }
                return false;
            });
        }

        /// <summary>
        /// The cast throws InvalidCastException if MultipleImage.Create returns another image type
        /// for the built storage.
        /// </summary>
        public static Gen3MultipleImage Create(FlashHeaderImage header, Dictionary<uint, SingleImage> images, ChipFamily family)
        {
            return (Gen3MultipleImage)MultipleImage.Create(CreateStorage(header, images), family);
        }

        /// <summary>
        /// Header blocks are copied at their own addresses, and each image's blocks are shifted by
        /// its bank's StartAddress with no ROM offset. Single throws when no header bank, or more
        /// than one, has the key as its number.
        /// </summary>
        protected static ImageIhexStorage CreateStorage(FlashHeaderImage header, Dictionary<uint, SingleImage> images)
        {
            var storage = new ImageIhexStorage();
            storage.SetBlocks(header.Storage.GetBlocks());
            foreach (var bankNumber in images.Keys)
            {
                var bankInfo = header.Banks.Single(x => x.Number == bankNumber);
                foreach (var block in images[bankNumber].Storage.GetBlocks())
                    storage.SetData(block.Address + bankInfo.StartAddress, block.Data);
            }
            return storage;
        }
    }
}
