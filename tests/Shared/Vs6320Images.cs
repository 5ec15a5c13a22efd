using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;
using Privito.Images;

namespace Tests.Shared
{
    /// <summary>
    /// VS6320 images built with 011's own writers: Gen3 firmware banks, UPT banks and a four-bank
    /// HEX (flash header, then firmware, UPT, firmware, UPT at 0x1000 steps).
    /// </summary>
    public static class Vs6320Images
    {
        public static readonly FirmwareVersion Version = new FirmwareVersion(7, 1, 15);

        public static string TempFile(string name) => Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, name);

        /// <summary>
        /// A Gen3 firmware bank: magic, header size 0x20, firmware info at 12, checksum in the last
        /// header word.
        /// </summary>
        public static FirmwareImage Firmware(byte bank)
        {
            var storage = new ImageIhexStorage();
            var writer = new ImageWriter(storage);
            writer.WriteUInt32(FlashHeader.MagicNumberDefault);
            writer.WriteUInt32(0);
            writer.WriteUInt32(0x20);
            storage.SetData(12, new byte[] { ProductCodes.GetChipCode(ChipType.VS6320), 0x03, Version.Major, Version.Minor, Version.Patch, 0, bank, 0 });
            writer.SetAddress(0x1C);
            writer.WriteUInt32(0x12345678);
            return FirmwareImage.Create(storage, ChipFamily.VS6320);
        }

        public static Gen3UptImage Upt(params byte[][] leaves) => Gen3UptImage.Create(ChipType.VS6320, Version, new UptFileNumber(1, 2, 3, 4));

        public static UptImage UptBank(params byte[][] leaves)
        {
            var storage = new ImageIhexStorage();
            Upt().Save(storage, leaves.ToList());
            return UptImage.Create(storage, ChipFamily.VS6320);
        }

        /// <summary>The four-bank HEX; evenBanks ApplicationFw puts firmware in banks 2 and 4 too.</summary>
        public static string FourBankHex(BankType evenBanks = BankType.Upt)
        {
            var banks = new[] { BankType.ApplicationFw, evenBanks, BankType.ApplicationFw, evenBanks }
                .Select((type, i) => new FlashHeaderBankInfo(ChipFamily.VS6320, type, 0, 0x1000u * (uint)(i + 1), 0x1000))
                .ToArray();
            var header = FlashHeaderImage.Create(3, 0x200, banks, new ActiveHeader(1, new uint[] { 1, 2 }));
            var images = new Dictionary<uint, SingleImage>
            {
                [1] = Firmware(1),
                [2] = evenBanks == BankType.Upt ? UptBank(new byte[] { 0, 1, 3, 0, 7, 0, 0, 0 }) : Firmware(2),
                [3] = Firmware(3),
                [4] = evenBanks == BankType.Upt ? UptBank(new byte[] { 0, 1, 3, 1, 9, 0, 0, 0 }) : Firmware(4),
            };
            var path = TempFile("vs6320.hex");
            Gen3MultipleImage.Create(header, images, ChipFamily.VS6320).Storage.Save(path);
            return path;
        }
    }
}
