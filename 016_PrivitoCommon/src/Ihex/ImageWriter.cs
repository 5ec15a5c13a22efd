/*
 * Sequential writer over an ImageStorage: WriteUInt32 stores a value at the cursor through
 * SetUInt32 and then moves the cursor forward 4 bytes.
 */
using Privito.Common.Bytes;

namespace Privito.Common.Ihex
{
  public class ImageWriter
  {
    private ImageStorage _storage;
    private uint _address;

    public ImageWriter(ImageStorage storage)
    {
      _storage = storage;
    }

    public void SetAddress(uint address)
    {
      _address = address;
    }

    public void WriteUInt32(uint value)
    {
      _storage.SetUInt32(_address, value);
      _address += sizeof(uint);
    }
  }
}
