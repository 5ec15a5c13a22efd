/*
 * Abstract model of a memory image as address-tagged DataBlocks. Subclasses supply the blocks,
 * writes, path and byte order. The base class finds the block that contains an address and passes
 * reads to it with an offset relative to that block. On top of this it builds typed UInt32/UInt64
 * access through ByteConverter, chunked block listings, and Load, which tries Intel HEX before
 * falling back to binary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;

namespace Privito.Common.Ihex
{
  public abstract class ImageStorage
  {
    private ushort _pageMask = 0xFFFF;
    /// <summary>
    /// The Changing hook runs while the old mask is still stored and receives the new one; Changed
    /// runs after the assignment.
    /// </summary>
    public ushort PageMask
    {
      get { return _pageMask; }
      set
      {
        OnPageMaskChanging(value);
        _pageMask = value;
        OnPageMaskChanged();
      }
    }
    protected virtual void OnPageMaskChanging(ushort value) { }
    protected virtual void OnPageMaskChanged() { }

    public abstract string FilePath { get; }
    public abstract ImageStorageByteOrder ByteOrder { get; }

    public abstract IEnumerable<DataBlock> GetBlocks();

    /// <summary>
    /// Example: alignment 16, size 16, and a 40-byte block at 0x1004. This gives a 12-byte head at
    /// 0x1004, then the remaining 28 bytes as 16 at 0x1010 and 12 at 0x1020. An alignment of 0
    /// skips the head.
    /// </summary>
    public IEnumerable<DataBlock> GetBlocks(int size, int alignment = 0)
    {
      var blocks = GetBlocks();
      var result = new List<DataBlock>();

      foreach(var block in blocks)
      {
        var address = block.Address;
        var data = block.Data;

        if (alignment > 0)
        {
          var start = new byte[] { };
          var finish = address%alignment;
          if (finish != 0)
          {
            finish = alignment - finish;

            // A block too short to reach the next aligned address becomes one head block, and
            // nothing remains to chunk.
            if (block.Length < finish)
            {
              start = block.Data;
              data = new byte[] { };
            }
            else
            {
              start = new byte[finish];
              Array.Copy(block.Data, 0, start, 0, finish);
              data = new byte[block.Length - finish];
              Array.Copy(block.Data, (int)finish, data, 0, block.Length - finish);
            }

            result.Add(new DataBlock(block.Address, start));
            address = block.Address + (uint)finish;
          }
        }

        // count holds the length of the last chunk. It stays equal to size when the data divides
        // evenly.
        int count = size;
        var blockCount = data.Length / size;
        if (data.Length % size > 0)
        {
          blockCount++;
          count = data.Length % size;
        }
        for (int i = 0; i < blockCount; i++)
        {
          var blockAddress = address + (uint)(size * i);
          var sourceIndex = i * size;
          var length = i != blockCount - 1 ? size : count;
          var blockData = new byte[length];
          Array.Copy(data, sourceIndex, blockData, 0, length);
          result.Add(new DataBlock(blockAddress, blockData));
        }
      }

      return result.ToList();
    }

    /// <summary>
    /// Calls GetBlocks on every lookup and returns the first block whose inclusive range holds the
    /// address. Reads are checked against that block alone.
    /// </summary>
    private DataBlock FindBlock(uint address)
    {
      return GetBlocks()
        .FirstOrDefault(x => address >= x.Address && address <= x.LastAddress);
    }

    public virtual bool TryGetData(uint address, uint size, out byte[] data)
    {
      var block = this.FindBlock(address);
      if (block != null && block.CanGetData(address - block.Address, size))
      {
        data = block.GetData(address - block.Address, size);
        return true;
      }

      data = null;
      return false;
    }

    public virtual bool CanGetData(uint address, uint size)
    {
      var block = this.FindBlock(address);
      return block != null && block.CanGetData(address - block.Address, size);
    }

    /// <summary>
    /// Throws IndexOutOfRangeException when no block holds the start address. The size check is
    /// left to the block.
    /// </summary>
    public virtual byte[] GetData(uint address, uint size)
    {
      var block = this.FindBlock(address);
      if (block == null)
        throw new IndexOutOfRangeException("Address is out of range");

      return block.GetData(address - block.Address, size);
    }

    public bool TryGetUInt32(uint address, out uint result)
    {
      byte[] data;
      if (TryGetData(address, 4, out data))
      {
        result = ByteConverter.ToUInt32(data);
        return true;
      }
      result = 0;
      return false;
    }

    public uint GetUInt32(uint address)
    {
      return ByteConverter.ToUInt32(GetData(address, 4));
    }

    public UInt64 GetUInt64(uint address)
    {
      return ByteConverter.ToUInt64(GetData(address, 8));
    }

    public abstract void SetData(uint address, byte[] data);

    public void SetBlock(DataBlock block)
    {
        SetData(block.Address, block.Data);
    }

    public void SetBlocks(IEnumerable<DataBlock> blocks)
    {
      foreach (var block in blocks)
        SetData(block.Address, block.Data);
    }

    public void SetUInt32(uint address, uint value)
    {
      var data = ByteConverter.GetBytes(value);
      SetData(address, data);
    }

    public abstract void SetPath(string path);

    /// <summary>
    /// The base class cannot save; storages that support saving override this.
    /// </summary>
    public virtual void Save(string path)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Any exception from the Intel HEX loader sends the path to the binary loader instead.
    /// </summary>
    public static ImageStorage Load(string path)
    {
      try
      {
        return ImageIhexStorage.Load(path);
      }
      catch
      {
        return ImageBinaryStorage.Load(path);
      }
    }
  }
}
