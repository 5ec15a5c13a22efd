/*
 * Tests image loading and building against the shared VS6320 fixtures: a four-bank HEX that
 * classifies as a multiple image, a UPT settings file saved and reloaded, a flash header with a
 * custom magic number, and the built-in flash layout descriptors. FourBankHex, Upt, Version and
 * TempFile come from the static Vs6320Images import.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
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
    public void UptImageIsBuiltAndReadBack()
    {
        var leaves = new List<byte[]> { new byte[] { 0, 1, 3, 0, 7 }, new byte[] { 0, 1, 3, 1, 9, 9 } };
        var path = TempFile("settings.upt");
        var built = Upt();
        // Side is set before Save so that the written header carries RX, which Load then reports.
        built.Header.Side = ChipSide.RX;
        built.Save(path, leaves);

        var read = Assert.IsType<Gen3UptImage>(Image.Load(path));
        Assert.Equal(ChipType.VS6320, read.Chip);
        Assert.Equal(ChipSide.RX, read.Side);
        Assert.Equal(Version, read.Version);
        Assert.Equal(4, read.UptFileNumber.FileVersion);
        Assert.Equal(2u, read.Header.LeavesCount);
        // The payload is the leaves joined in list order, 11 bytes here. The header checksum is
        // computed over those same bytes.
        Assert.Equal(leaves.SelectMany(x => x), read.GetPayload());
        Assert.Equal(UptHeader.CalculateChecksum(leaves.SelectMany(x => x).ToArray()), read.Header.Checksum);
    }

    [Fact]
    public void FlashHeaderWithCustomMagicIsBuiltAndReadBack()
    {
        var banks = new[] { new FlashHeaderBankInfo(ChipFamily.VS6320, BankType.ApplicationFw, 0, 0x1000, 0x1000) };
        var header = FlashHeaderImage.Create(0x12345678, 3, 0x200, banks, new ActiveHeader(1, new uint[] { 1 }));

        Assert.Equal(0x12345678u, header.MagicNumber);
        // Only the magic number and the bank count are checked; the other header arguments are not
        // read back.
        Assert.Equal(1u, header.BanksCount);
    }

    [Fact]
    public void BuiltInFlashLayoutsLoad()
    {
        // Passes if the built-in APhy descriptors include one whose header family is VA7044.
        // Nothing is written to disk.
        Assert.Contains(DescriptorStorage.GetDescriptors("APhy"), x => x.HeaderFamily == ChipFamily.VA7044);
    }
}
