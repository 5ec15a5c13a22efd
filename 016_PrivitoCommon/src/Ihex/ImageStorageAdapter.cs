/*
 * Wraps another ImageStorage and shifts every address by Offset (outer address + Offset = inner
 * address). It reverses 32-bit words whenever its own byte order differs from the inner storage's.
 * Every delegated call runs with the inner storage's PageMask temporarily set to the adapter's
 * mask and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;

namespace Privito.Common.Ihex
{
  public class ImageStorageAdapter : ImageStorage
  {
    protected ImageStorage _storage;
    private ImageStorageByteOrder _order = ImageStorageByteOrder.Direct;

    public ImageStorageAdapter(ImageStorage storage, ushort pageMask = 0xFFFF, ImageStorageByteOrder order = ImageStorageByteOrder.Direct)
      : base()
    {
      _storage = storage;
      // Assigned through the property so the mask hooks run, as they do for any later change.
      PageMask = pageMask;
      _order = order;
    }

    public uint Offset { get; set; }

    public override string FilePath { get { return _storage.FilePath; } }
    public override ImageStorageByteOrder ByteOrder { get { return _order; } }

    /// <summary>
    /// The inner blocks are converted to the adapter's byte order before being returned.
    /// </summary>
    public override IEnumerable<DataBlock> GetBlocks()
    {
      var blocks = new List<DataBlock>();

      this.UsingMask(() =>
        {
          foreach (var block in this._storage.GetBlocks())
          {
            // Blocks are reported at their stored address minus Offset, the inverse of the mapping
            // used for lookups below.
            var address = block.Address - this.Offset;
            var data = GetEffectiveData(block.Data);

            blocks.Add(new DataBlock(address, data));
          }
        });

      return blocks;
    }

    public override bool TryGetData(uint address, uint size, out byte[] data)
    {
      bool result = false;
      byte[] temp = null;

      this.UsingMask(() =>
        {
          // Example: with Offset 0x8000000, a read at 0x100 reaches inner address 0x8000100.
          address = GetEffectiveAddress(address);
          result = this._storage.TryGetData(address, size, out temp);
          if (result)
            temp = GetEffectiveData(temp);
        });

      data = temp;
      return result;
    }

    public override bool CanGetData(uint address, uint size)
    {
      bool result = false;

      this.UsingMask(() =>
        {
          address = GetEffectiveAddress(address);
          result = this._storage.CanGetData(address, size);
        });

      return result;
    }

    public override byte[] GetData(uint address, uint size)
    {
      byte[] result = null;

      this.UsingMask(() =>
        {
          address = GetEffectiveAddress(address);
          result = this._storage.GetData(address, size);
          result = GetEffectiveData(result);
        });

      return result;
    }

    public override void SetData(uint address, byte[] data)
    {
      this.UsingMask(() =>
        {
          address = GetEffectiveAddress(address);
          data = GetEffectiveData(data);
          this._storage.SetData(address, data);
        });
    }

    private uint GetEffectiveAddress(uint address)
    {
      return address + this.Offset;
    }

    /// <summary>
    /// The array from ToArray is what gets reversed, so the caller's array and the inner storage's
    /// array are left as they were.
    /// </summary>
    private byte[] GetEffectiveData(byte[] data)
    {
      if (this.ByteOrder == _storage.ByteOrder)
        return data;

      byte[] newData = data.ToArray();
      ByteConverter.Reverse32BitWords(newData);
      return newData;
    }

    /// <summary>
    /// The finally block puts the inner storage's own mask back even if the delegated call throws.
    /// </summary>
    private void UsingMask(Action action)
    {
      var mask = this._storage.PageMask;
      try
      {
        this._storage.PageMask = this.PageMask;
        action();
      }
      finally
      {
        this._storage.PageMask = mask;
      }
    }

    public override void SetPath(string path)
    {
      _storage.SetPath(path);
    }

    public override void Save(string path)
    {
      _storage.Save(path);
    }
  }
}
