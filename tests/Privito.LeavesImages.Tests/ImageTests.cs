using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;
using Privito.Definitions;
using Privito.Images;

namespace Privito.LeavesImages.Tests;

public class ImageTests
{
    static readonly FirmwareVersion Version = new FirmwareVersion(7, 1, 15);

    static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    /// <summary>
    /// A Gen3 firmware bank: magic, header size 0x20, firmware info at 12, checksum in the last
    /// header word.
    /// </summary>
    static FirmwareImage Firmware(byte bank)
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

    static Gen3UptImage Upt(params byte[][] leaves) => Gen3UptImage.Create(ChipType.VS6320, Version, new UptFileNumber(1, 2, 3, 4));

    static UptImage UptBank(params byte[][] leaves)
    {
        var storage = new ImageIhexStorage();
        Upt().Save(storage, leaves.ToList());
        return UptImage.Create(storage, ChipFamily.VS6320);
    }

    static string FourBankHex()
    {
        var banks = new[] { BankType.ApplicationFw, BankType.Upt, BankType.ApplicationFw, BankType.Upt }
            .Select((type, i) => new FlashHeaderBankInfo(ChipFamily.VS6320, type, 0, 0x1000u * (uint)(i + 1), 0x1000))
            .ToArray();
        var header = FlashHeaderImage.Create(3, 0x200, banks, new ActiveHeader(1, new uint[] { 1, 2 }));
        var images = new Dictionary<uint, SingleImage>
        {
            [1] = Firmware(1),
            [2] = UptBank(new byte[] { 0, 1, 3, 0, 7, 0, 0, 0 }),
            [3] = Firmware(3),
            [4] = UptBank(new byte[] { 0, 1, 3, 1, 9, 0, 0, 0 }),
        };
        var path = TempFile("vs6320.hex");
        Gen3MultipleImage.Create(header, images, ChipFamily.VS6320).Storage.Save(path);
        return path;
    }

    [Fact]
    public void LoadClassifiesVs6320FourBankHex()
    {
        var image = Assert.IsType<Vs63x0MultipleImage>(Image.Load(FourBankHex()));

        Assert.Equal(ChipFamily.VS6320, image.Family);
        Assert.Equal(ChipType.VS6320, image.ChipType);
        Assert.Equal(new uint[] { 1, 2, 3, 4 }, image.Images.Select(x => x.BankNumber));
        Assert.Equal(new[] { Flash_t.Factory_Core, Flash_t.User_Color, Flash_t.Factory_Core, Flash_t.User_Color }, image.Images.Select(x => x.BankType));
        Assert.All(image.Images, x => Assert.Equal(Version, x.Firmware.Version));
    }

    [Fact]
    public void LoadRejectsHexWithBadChecksum()
    {
        var path = FourBankHex();
        var lines = File.ReadAllLines(path);
        // Flip the checksum of the first data record.
        var i = lines.ToList().FindIndex(x => x.Substring(7, 2) == "00");
        lines[i] = lines[i].Substring(0, lines[i].Length - 2) + ((System.Convert.ToByte(lines[i].Substring(lines[i].Length - 2), 16) + 1) & 0xFF).ToString("X2");
        File.WriteAllLines(path, lines);

        Assert.Throws<ImageParsingError>(() => Image.Load(path));
    }

    [Fact]
    public void UptImageIsBuiltAndReadBack()
    {
        var leaves = new List<byte[]> { new byte[] { 0, 1, 3, 0, 7 }, new byte[] { 0, 1, 3, 1, 9, 9 } };
        var path = TempFile("settings.upt");
        var built = Upt();
        built.Header.Side = ChipSide.RX;
        built.Save(path, leaves);

        var read = Assert.IsType<Gen3UptImage>(Image.Load(path));
        Assert.Equal(ChipType.VS6320, read.Chip);
        Assert.Equal(ChipSide.RX, read.Side);
        Assert.Equal(Version, read.Version);
        Assert.Equal(4, read.UptFileNumber.FileVersion);
        Assert.Equal(2u, read.Header.LeavesCount);
        Assert.Equal(leaves.SelectMany(x => x), read.GetPayload());
        Assert.Equal(UptHeader.CalculateChecksum(leaves.SelectMany(x => x).ToArray()), read.Header.Checksum);
    }
}
