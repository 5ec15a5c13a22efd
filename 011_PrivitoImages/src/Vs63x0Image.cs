/*
 * A Gen3 image for the IsaacBig family that takes a product code from the firmware bytes while
 * parsing and maps it to a ChipType.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class Vs63x0Image : Gen3Image
    {
        public byte ChipCode { get; private set; }

        public ChipType ChipType => ProductCodes.ParseChip(ChipCode);

        public Vs63x0Image(ImageStorage storage) : base(storage, ChipFamily.IsaacBig)
        {
        }

        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            // ChipCode is set only here, so it stays at its default 0 until the firmware has been
            // parsed.
            var fwInfo = base.ParseFirmware(storage);
            ChipCode = FirmwareInfo.ParseProductCode(fwInfo.Bytes);
            return fwInfo;
        }
    }
}
