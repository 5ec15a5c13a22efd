/*
 * Picks and builds the firmware image type for a chip family over an ImageStorage. CheckExisting
 * looks in the storage for a family-specific signature, and Create builds the matching type
 * without looking at the storage. TryCreate calls CheckExisting first and calls Create only if it
 * returns true. Every image of this kind reports the Firmware bank type.
 */
using System;
using System.Linq;
using Privito.Common.Ihex;
using Privito.Abstractions;

namespace Privito.Images
{
    public abstract class FirmwareImage: SingleImage
    {
        public override BankType BankType { get => BankType.Firmware; }

        public static bool CheckExisting(ImageStorage storage, ChipFamily family)
        {
            // All Gen1 families hand the check to AyalonImage.CheckExisting.
            if (family.IsHdbtGen1())
            {
                return AyalonImage.CheckExisting(storage);
            }
            else if (family.IsHdbtGen2())
            {
                // Any exception while probing or reading the firmware info is caught here, and the
                // method then falls through to return false.
                try
                {
                    var flag1 = Gen2BankHelper.CheckMagicNumber(storage, Gen2BankHelper.BasicBankMagicNumberAddress);
                    var flag2 = Gen2BankHelper.CheckMagicNumber(storage, Gen2BankHelper.FullBankMagicNumberAddress);

                    // A magic number at either of the two addresses is enough. The firmware family
                    // read from storage must then equal the requested family exactly.
                    return flag1 || flag2 ? Gen2BankHelper.GetFirmware(storage).Family == family : false;
                }
                catch
                {
                }
            }
            else if (family.IsHdbtGen3() || family.IsAPhy())
            {
                try
                {
                    // The first four bytes are reversed before BitConverter reads them. On a
                    // little-endian host this reads the word with its most significant byte first.
                    uint headerMagicNumber = BitConverter.ToUInt32(storage.GetData(0, 4).Reverse().ToArray(), 0);

                    if (headerMagicNumber == 0xbaddc0de)
                    {
                        // The firmware info is parsed from the 8 bytes that start at offset 12,
                        // just past the header's first three words.
                        FirmwareInfo info = FirmwareInfo.Parse(storage.GetData(12, 8), FirmwareParsingContext.Storage);

                        return info.Family == family;
                    }
                }
                catch
                {
                }
            }
            else if (family == ChipFamily.VSC8575)
            {
                return SpidermanImage.CheckExisting(storage);
            }
            else if (family == ChipFamily.VSC8552)
            {
                return IteImage.CheckExisting(storage);
            }

            return false;
        }

        /// <summary>
        /// Create does not check the storage contents. An unhandled family throws
        /// ArgumentException.
        /// </summary>
        public static FirmwareImage Create(ImageStorage storage, ChipFamily family)
        {
            if (family == ChipFamily.Ayalon)
            {
                return new AyalonImage(storage);
            }
            else if (family.IsHdbtGen2())
            {
                return new DanImage(storage);
            }
            else if (family == ChipFamily.Vs63x0)
            {
                return new Vs63x0Image(storage);
            }
            else if (family.IsHdbtGen3() || family.IsAPhy())
            {
                return new Gen3Image(storage, family);
            }
            else if (family == ChipFamily.VSC8575)
            {
                return new SpidermanImage(storage);
            }
            else if (family == ChipFamily.VSC8552)
            {
                return new IteImage(storage);
            }
            else
            {
                throw new ArgumentException(string.Format("Could not create FirmwareImage for {0} family.", family));
            }
        }

        public static bool TryCreate(ImageStorage storage, ChipFamily family, out FirmwareImage image)
        {
            // If CheckExisting has no branch for a family, such as Vs63x0, it returns false, so
            // TryCreate returns false even though Create supports that family.
            if (CheckExisting(storage, family))
            {
                image = Create(storage, family);
                return true;
            }
            else
            {
                // An out parameter must be assigned on every path, so a failed check gives null
                // here.
                image = null;
                return false;
            }
        }

        #region Constructors
        public FirmwareImage(ImageStorage storage, ChipFamily family)
            : base(storage, family)
        {
        }
        #endregion

    }
}
