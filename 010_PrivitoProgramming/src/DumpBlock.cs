using System.Collections.Generic;

namespace Privito.Programming;

/// <summary>
/// Chunk of memory to dump.
/// </summary>
public class DumpBlock
{
    /// <summary>
    /// Gets address of data.  
    /// </summary>
    public uint Address { get; }

    /// <summary>
    /// Gets size of chunk (number of elements).
    /// </summary>
    public ushort Size { get; }

    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// <param name="address">Address of data</param>
    /// <param name="size">Size of chunk (number of elements)</param>
    public DumpBlock(uint address, ushort size)
    {
        Address = address;
        Size = size;
    }

    /// <summary>
    /// Splits given range by blocks 
    /// </summary>
    /// <param name="rangeSize">Full size (bytes)</param>
    /// <param name="blockSize">Block size (bytes)</param>
    /// <returns>List of blocks</returns>
    public static DumpBlock[] SplitRangeByBlocks(uint rangeSize, ushort blockSize)
    {
        var blocks = new List<DumpBlock>();

        // The offset is a uint so adding the block size does not wrap near the ushort limit.
        for (uint startOffset = 0; startOffset < rangeSize; startOffset += blockSize)
        {
            // The last block takes the remainder; for a range of 300 and a block of 128 the sizes
            // are 128, 128 and 44.
            ushort localBlockSize = (startOffset + blockSize <= rangeSize) ? blockSize : (ushort)(rangeSize % blockSize);
            blocks.Add(new DumpBlock(startOffset, localBlockSize));
        }

        return blocks.ToArray();
    }
}
