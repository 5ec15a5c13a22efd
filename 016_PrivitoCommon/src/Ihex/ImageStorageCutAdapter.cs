/*
 * Exposes a window of DataSize bytes that starts at Offset in the wrapped storage. Blocks that
 * overlap the window are clipped to it and rebased so that Offset becomes address 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common.Ihex
{
  public class ImageStorageCutAdapter : ImageStorageAdapter
  {
    public ImageStorageCutAdapter(ImageStorage storage, ushort pageMask = 0xFFFF)
      : base(storage, pageMask, ImageStorageByteOrder.Direct)
    {
      _storage = storage;
      PageMask = pageMask;
    }

    public uint DataSize { get; set; }

    public override IEnumerable<DataBlock> GetBlocks()
    {
      // The mask is written to the inner storage and left there, not restored afterwards.
      _storage.PageMask = PageMask;
      var blocks = _storage.GetBlocks().ToArray();
      List<DataBlock> result = new List<DataBlock>();
      foreach (var block in blocks)
      {
        // Keeps a block only if it overlaps the window [Offset, Offset + DataSize).
        if (
          (((block.Address + block.Length) > Offset) && (block.Address < ((Offset) + DataSize)))
          )
        {
          uint bufferOffset = 0;
          if ((block.Address) < (Offset))
          {
            bufferOffset = Offset - block.Address;
          }
          uint bufferSize = block.Length - bufferOffset;
          if (((block.Address + bufferOffset + bufferSize)) > ((Offset) + DataSize))
          {
            // Trims whatever runs past the window's end. Example: Offset 0x100, DataSize 0x80, and
            // a 0x40-byte block at 0xF0 give bufferOffset 0x10 and bufferSize 0x30. The block ends
            // at 0x120, inside the window, so nothing is trimmed.
            bufferSize -= ((block.Address + bufferOffset) + bufferSize) - ((DataSize) + (Offset));
          }

          var newData = new byte[bufferSize];
          Array.Copy(block.Data, bufferOffset, newData, 0, bufferSize);

          // Continuing the example, the clipped block is reported at address 0 with 0x30 bytes.
          result.Add(new DataBlock(block.Address + bufferOffset - Offset, newData));
        }
      }
      return result;
    }

  }
}
