/*
 * A single Gen3 firmware image fixed to bank 1. Its version is the eight bytes at offset 12, and
 * its checksum is the last four bytes of a header whose size is stored at offset 8.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class Gen3Image : FirmwareImage
    {
        private static readonly uint HeaderSizeAddress = 8;
        private static readonly uint FwVersionAddress = 12;

        public Gen3Image(ImageStorage storage, ChipFamily family)
            : base(storage, family)
        {
            SetBankNumber(1);
        }

        protected override FirmwareInfo ParseFirmware(ImageStorage storage)
        {
            return FirmwareInfo.Parse(storage.GetData(FwVersionAddress, sizeof(uint) * 2));
        }

        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            // The header size locates the checksum in the header's final word; for example, a size
            // of 0x100 puts it at 0xFC.
            var checksumAddress = Storage.GetUInt32(HeaderSizeAddress) - sizeof(uint);
            return new Checksum(Storage.GetData(checksumAddress, sizeof(uint)));
        }
    }
}
