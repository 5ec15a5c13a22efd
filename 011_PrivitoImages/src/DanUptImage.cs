/*
 * Fixes the Helios UPT image to bank 1 and gives it that bank's Gen2 offset.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class DanUptImage : UptImage
    {
        public DanUptImage(ImageStorage storage) : base(storage, ChipFamily.Helios)
        { }

        public override uint BankNumber => 1;

        public override uint BankOffset => Gen2BankHelper.GetBankOffset(BankNumber);

        public static DanUptImage Create(ChipType chip, ChipSide side, FirmwareVersion version)
        {
            // Builds an image with no storage, which the Image constructor allows. The nested
            // initializer sets Chip, Side and FwVersion on the existing Header object rather than
            // assigning a new one.
            return new DanUptImage(null) { Header = { Chip = chip, Side = side, FwVersion = version } };
        }
    }
}
