/*
 * Cuts a window of DataSize bytes starting at Offset out of the wrapped storage's blocks. The
 * pieces are returned with addresses rebased so that the window starts at zero. The window may run
 * on into the blocks that follow in address order.
 */
namespace Privito.Common.Ihex
{
    using System.Collections.Generic;
    using System.Linq;

    public class CutAdapter : ImageStorageAdapter
    {
        public CutAdapter(ImageStorage storage, ushort pageMask = ushort.MaxValue)
            : base(storage, pageMask, ImageStorageByteOrder.Direct)
        {
            _storage = storage;
            PageMask = pageMask;
        }

        /// <summary>
        /// Upper bound on the bytes returned; with zero, the first block found yields an empty
        /// piece.
        /// </summary>
        public uint DataSize { get; set; }

        public override IEnumerable<DataBlock> GetBlocks()
        {
            _storage.PageMask = PageMask;

            // Blocks are sorted by address so that the run after the starting block continues in
            // address order.
            var orderedByAddress = _storage.GetBlocks()
                .OrderBy(x => x.Address)
                .ToArray();
            var blocks = new List<DataBlock>();

            for (var i = 0; i < orderedByAddress.Length; i++)
            {
                var block = orderedByAddress[i];

                // Only the first block holding Offset starts a cut; if none holds it, the result
                // is empty.
                if (!block.ContainsAddress(Offset))
                {
                    continue;
                }

                var dataSize = 0u;
                // Example: Offset 0x100 in a block at 0xF0 gives sourceIndex 0x10.
                var sourceIndex = Offset - block.Address;
                var newAddress = 0u;

                do
                {
                    block = orderedByAddress[i];

                    var available = block.Data.Length - (int)sourceIndex;
                    // Takes the rest of this block or what is still owed, whichever is smaller; a
                    // block of length 0x40 with sourceIndex 0x10 and DataSize 0x50 gives 0x30
                    // here.
                    var length = DataSize - dataSize > available
                        ? available : (int)(DataSize - dataSize);
                    var data = new byte[length];

                    System.Array.Copy(block.Data, sourceIndex, data, 0, length);

                    blocks.Add(new DataBlock(newAddress, data));

                    dataSize += (uint)data.Length;
                    // The next piece keeps its distance from Offset, so a block at 0x200 gets
                    // address 0x100 and gaps are kept.
                    newAddress = i + 1 < orderedByAddress.Length
                        ? orderedByAddress[i + 1].Address - Offset : 0u;
                    sourceIndex = 0;

                    i++;
                }
                while (dataSize < DataSize && i < orderedByAddress.Length);

                // Only one run is cut.
                break;
            }

            return blocks;
        }
    }
}
