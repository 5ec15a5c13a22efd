/*
 * Sequential reader over an ImageStorage. SetAddress places a cursor, and each read advances it by
 * the number of bytes consumed.
 */
using System;
using Privito.Common.Bytes;

namespace Privito.Common.Ihex
{
  public class ImageReader
  {
    private ImageStorage _storage;
    private uint _address;

    public ImageReader(ImageStorage storage)
    {
      _storage = storage;
    }

    public void SetAddress(uint address)
    {
      _address = address;
    }

    public bool CanReadUInt32()
    {
      return _storage.CanGetData(_address, sizeof(uint));
    }

    /// <summary>
    /// Decodes through ByteConverter, then moves the cursor 4 bytes. A failed read throws before
    /// the cursor moves.
    /// </summary>
    public uint ReadUInt32()
    {
      var result = _storage.GetUInt32(_address);
      _address += sizeof(uint);
      return result;
    }

    public UInt64 ReadUInt64()
    {
      var result = _storage.GetUInt64(_address);
      _address += sizeof(UInt64);
      return result;
    }

    public byte[] ReadBytes(uint size)
    {
      var result = _storage.GetData(_address, size);
      _address += size;
      return result;
    }
  }
}
