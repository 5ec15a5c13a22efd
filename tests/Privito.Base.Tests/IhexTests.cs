/*
 * Saves an Intel HEX image, checks exact record lines, and loads it back across a 64 KiB page
 * boundary. It also checks how an offset adapter shifts addresses and that a wrong record checksum
 * is refused.
 */
using System.IO;
using Privito.Common.Ihex;

namespace Privito.Base.Tests;

public class IhexTests
{
    [Fact]
    public void LoadAndSaveRoundTrip()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var storage = new ImageIhexStorage();
            // The twelve bytes run from 0x1FFF8 past 0x20000, so they span two 64 KiB pages.
            storage.SetData(0x0001FFF8, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });
            storage.SetUInt32(0x100, 0x12345678);
            var path = Path.Combine(dir, "image.hex");
            storage.Save(path);

            var text = File.ReadAllText(path);
            // Checksum: 02+00+00+04+00+01 is 0x07, and its two's complement is 0xF9.
            Assert.Contains(":020000040001F9", text); // extended linear address of page 1
            // The sum 04+01+00+00+12+34+56+78 is 0x119; the low byte 0x19 complemented is 0xE7.
            Assert.Contains(":0401000012345678E7", text);

            var loaded = ImageIhexStorage.Load(path);
            Assert.Equal(0x12345678u, loaded.GetUInt32(0x100));
            // Reading 5 bytes from 0x1FFFF gives byte 8 from the first page and bytes 9 to 12 from
            // the next.
            Assert.Equal(new byte[] { 8, 9, 10, 11, 12 }, loaded.GetData(0x0001FFFF, 5));
            Assert.Equal(ImageStorageByteOrder.Direct, loaded.ByteOrder);
            // Saving the loaded image again must reproduce the same text.
            Assert.Equal(text, File.ReadAllText(Save(loaded, Path.Combine(dir, "again.hex"))));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    private static string Save(ImageIhexStorage storage, string path)
    {
        storage.Save(path);
        return path;
    }

    [Fact]
    public void AdapterReportsBlocksWhereItsLookupsFindThem()
    {
        var storage = new ImageIhexStorage();
        storage.SetData(0x1200, new byte[] { 1, 2, 3, 4 });
        var adapter = new ImageStorageAdapter(storage) { Offset = 0x1000 };

        // With Offset 0x1000, the data stored at 0x1200 is reported at 0x200, and reading at that
        // address returns the same bytes.
        var block = Assert.Single(adapter.GetBlocks());
        Assert.Equal(0x200u, block.Address);
        Assert.Equal(block.Data, adapter.GetData(block.Address, (uint)block.Data.Length));
    }

    [Fact]
    public void RejectsBadChecksum()
    {
        Assert.Equal(0x12345678u, ImageIhexStorage.Parse(":0401000012345678E7\n:00000001FF").GetUInt32(0x100));
        // E6 is one less than the correct E7 checksum; Assert.Throws needs exactly
        // System.Exception.
        Assert.Throws<System.Exception>(() => ImageIhexStorage.Parse(":0401000012345678E6\n:00000001FF"));
    }
}
