using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;
using Privito.Definitions;
using Privito.Images;
using static Tests.Shared.Vs6320Images;

namespace Privito.LeavesImages.Tests;

public class ImageTests
{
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
