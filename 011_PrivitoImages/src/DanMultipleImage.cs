/*
 * Treats a Helios storage as several Gen2 banks at fixed offsets: bank 0 is the basic bank, bank 1
 * is a UPT image, and banks 3 and 4 are full banks found by their magic words. The static checks
 * decide which banks are present, and LoadBankImage cuts each one out of the shared storage.
 * Create does the reverse, writing single-bank images back into one storage at their bank offsets.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Ihex;
using Privito.Abstractions;

namespace Privito.Images
{
    public class DanMultipleImage : MultipleImage
    {
        public DanMultipleImage(ImageStorage storage)
            : base(storage, ChipFamily.Helios)
        { 
            // A storage yielding zero or one bank image is rejected with ImageParsingError.
            if (Images.Count <= 1)
                throw new ImageParsingError("Multiple Image not found");
        }

        /// <summary>
        /// Bank 2 is not a candidate, and BankExists throws for any number outside this list.
        /// </summary>
        protected override IEnumerable<uint> PossibleBankNumbers => new uint[] { 0, 1, 3, 4 };

        protected override bool BankExists(uint bankNumber)
        {
            switch (bankNumber)
            {
                case 0: return CheckBasicBank(Storage);
                case 1: return CheckFirstBank(Storage);
                case 3: return CheckThirdBankExist(Storage);
                case 4: return CheckFourthBankExist(Storage);
                default: throw new ImageParsingError($"Bank number not valid. Valid numbers: {String.Join(", ", PossibleBankNumbers)}");
            }
        }

        protected override SingleImage LoadBankImage(ImageStorage storage, uint bankNumber)
        {
            // The cut adapter restricts the bank image to its own window, so addresses inside the
            // bank start at 0 and end at the bank size.
            var cutAdapter = new ImageStorageCutAdapter(storage)
            {
                Offset = Gen2BankHelper.GetBankOffset(bankNumber),
                DataSize = Gen2BankHelper.GetBankSize(bankNumber),
            };
            if (bankNumber == 1)
                return new DanUptImage(cutAdapter);
            return new DanImage(cutAdapter);
        }

        public static bool CheckExisting(ImageStorage storage)
        {
            try
            {
                // A multi-bank image needs the basic bank, at least one further bank and a passing
                // DanImage check on the whole storage. Any exception during the probe gives false.
                if (CheckBasicBank(storage))
                    return
                        ( CheckFirstBank(storage) || CheckThirdBankExist(storage) || CheckFourthBankExist(storage) )
                        && DanImage.CheckExisting(storage);
            }
            catch (Exception)
            { }

            return false;
        }

        protected static bool CheckBasicBank(ImageStorage storage) => Gen2BankHelper.CheckMagicNumber(storage, Gen2BankHelper.BasicBankMagicNumberAddress);

        /// <summary>
        /// Bank 1 is recognised by the UPT probe run on a view shifted to FirstBankOffset, not by a
        /// magic word.
        /// </summary>
        protected static bool CheckFirstBank(ImageStorage storage) => UptImage.CheckExisting(new ImageStorageAdapter(storage) { Offset = Gen2BankHelper.FirstBankOffset }, ChipFamily.Helios);

        protected static bool CheckThirdBankExist(ImageStorage storage)
        {
            return Gen2BankHelper.CheckMagicNumber(storage, Gen2BankHelper.ThirdBankOffset + Gen2BankHelper.FullBankMagicNumberAddress);
        }

        protected static bool CheckFourthBankExist(ImageStorage storage)
        {
            return Gen2BankHelper.CheckMagicNumber(storage, Gen2BankHelper.FourthBankOffset + Gen2BankHelper.FullBankMagicNumberAddress);
        }

        /// <summary>
        /// Each image's blocks are relative to its own bank, so adding its bank offset places them;
        /// for example, a block at 0x10 in bank 3 lands at ThirdBankOffset + 0x10. The given
        /// storage is written in place, and the constructor still throws if fewer than two banks
        /// are found.
        /// </summary>
        public static DanMultipleImage Create(ImageIhexStorage storage, IEnumerable<SingleImage> images)
        {
            foreach (var im in images)
            {
                var bankStorage = im.Storage;
                var bankOffset = Gen2BankHelper.GetBankOffset(im.BankNumber);
                foreach (var block in bankStorage.GetBlocks())
                    storage.SetData(block.Address + bankOffset, block.Data);
            }
            return new DanMultipleImage(storage);
        }
    }
}
