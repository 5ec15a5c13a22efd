/*
 * Turns an ImageIhexStorage into Intel HEX records. GetAlignedDataBlocks splits blocks at 64 KiB
 * boundaries and groups the pieces by the upper 16 address bits. CreateRecords then emits, for
 * each group, an extended linear address record followed by data records, then an optional start
 * linear address record and a closing end-of-file record. ChangeWordsByteorder returns a new
 * storage in which every 4-byte word is reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common.Ihex
{
  public static class ImageIhexStorageExtensions
  {
    public static ImageIhexStorage ChangeWordsByteorder(this ImageIhexStorage file)
    {
      List<DataBlock> tmpDataList = new List<DataBlock>();

      foreach(var block in file.GetBlocks())
      {
        // Each group of four bytes is reversed: 01 02 03 04 becomes 04 03 02 01. A block whose
        // length is not a multiple of 4 indexes past the end of its data and throws.
        var retdata = Enumerable.Range(0, (int)block.Length)
          .Where(i => i % 4 == 0)
          .Select(i => new byte[] { block.Data[i + 3], block.Data[i + 2], block.Data[i + 1], block.Data[i] })
          .SelectMany(x => x)
          .ToArray();

        tmpDataList.Add(new DataBlock(block.Address, retdata));
      }

      // The start linear address is carried over unchanged; only block data is reordered.
      return new ImageIhexStorage(tmpDataList) { StartLinearAddress = file.StartLinearAddress };
    }

    public static byte[] StartLinearAddressBytes(this ImageIhexStorage file)
    {
      //4 bytes in big endian order
      byte[] retData = new byte[4];
      // Big-endian order, so 0x08000131 becomes 08 00 01 31. CreateRecords only calls this when
      // StartLinearAddress has a value.
      retData[0] = (byte)((file.StartLinearAddress & 0xFF000000) >> 24);
      retData[1] = (byte)((file.StartLinearAddress & 0x00FF0000) >> 16);
      retData[2] = (byte)((file.StartLinearAddress & 0x0000FF00) >> 8);
      retData[3] = (byte)((file.StartLinearAddress & 0x000000FF));

      return retData;
    }

    public static IEnumerable<Tuple<UInt16, IEnumerable<DataBlock>>> GetAlignedDataBlocks(this ImageIhexStorage file)
    {
      List<DataBlock> tmpData = new List<DataBlock>();
      int pageSize = 0x10000;

      foreach (var block in file.GetBlocks())
      {
        // The block crosses a 64 KiB page boundary. Example: a block at 0x1FFF0 with 0x30 bytes
        // splits into a 0x10-byte head at 0x1FFF0 and a 0x20-byte tail at 0x20000.
        if (block.Address % pageSize + block.Data.Length > pageSize)
        {
          var address = block.Address;
          long headLength = pageSize - address % pageSize;
          var head = new byte[headLength];
          Array.Copy(block.Data, 0, head, 0, headLength);
          tmpData.Add(new DataBlock(address, head));

          long tailAddress = address + headLength;
          long tailLength = block.Data.Length - headLength;
          var tail = new byte[tailLength];
          Array.Copy(block.Data, headLength, tail, 0, tailLength);

          // Ceiling division. The tail starts on a page boundary, so each piece of at most 64 KiB
          // fills exactly one page.
          long pageCount = tailLength % pageSize == 0 ? tailLength / pageSize : tailLength / pageSize + 1;
          for (int i = 0; i < pageCount; i++)
          {
            int offset = i * pageSize;
            long length = tailLength - offset > pageSize ? pageSize : tailLength - offset;
            var data = new byte[length];
            Array.Copy(tail, offset, data, 0, length);
            tmpData.Add(new DataBlock((uint)(tailAddress + offset), data));
          }
        }
        else
        {
          tmpData.Add(new DataBlock(block.Address, block.Data));
        }
      }

      // Pages come out in the order their first block appears. Each yielded group is evaluated
      // lazily from tmpData.
      var pages = tmpData.Select(x => x.Address & 0xFFFF0000).Distinct();
      foreach (var page in pages)
      {
        var pageBlocks = tmpData
          .Where(x => (x.Address & 0xFFFF0000) == page)
          .Select(x => new DataBlock(x.Address, x.Data));
        var pageNumber = Convert.ToUInt16(page >> 16);
        yield return new Tuple<UInt16, IEnumerable<DataBlock>>(pageNumber, pageBlocks);
      }
    }

    public static IEnumerable<IhexRecord> CreateRecords(this ImageIhexStorage ihexFile, int dataLineLength = 16)
    {
      foreach (var block in ihexFile.GetAlignedDataBlocks())
      {
        // The record data is the page number, high byte first, with record address 0, as Intel HEX
        // extended linear address records require.
        var pageAddress = new byte[] { (byte)((block.Item1 & 0xFF00) >> 8), (byte)(block.Item1 & 0xFF) };
        yield return new IhexRecord(IhexRecordType.ExtendedLinearAddress, 0, pageAddress);

        foreach (var subBlock in block.Item2)
        {
          // Ceiling division. Example: 40 bytes with a line length of 16 give records of 16, 16
          // and 8 bytes at offsets 0, 16 and 32. Only the low 16 address bits go into each record,
          // and the page split keeps them within a ushort.
          long count = subBlock.Length / dataLineLength;
          if (subBlock.Length % dataLineLength > 0)
            count++;

          for (int i = 0; i < count; i++)
          {
            int length = Math.Min(subBlock.Data.Length - i * dataLineLength, dataLineLength);
            var data = new byte[length];
            ushort address = Convert.ToUInt16((subBlock.Address & 0xFFFF) + i * dataLineLength);
            Array.Copy(subBlock.Data, i * dataLineLength, data, 0, length);
            yield return new IhexRecord(IhexRecordType.Data, address, data);
          }
        }
      }

      if (ihexFile.StartLinearAddress.HasValue)
        yield return new IhexRecord(IhexRecordType.StartLinearAddress, 0, ihexFile.StartLinearAddressBytes());

      // End-of-file is always the last record, even when the storage has no blocks.
      yield return new IhexRecord(IhexRecordType.EndOfFile, 0, new byte[0]);
    }
  }
}
