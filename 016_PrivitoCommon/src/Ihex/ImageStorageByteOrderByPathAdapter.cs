/*
 * The adapter's byte order comes from the file extension of a path it holds. That path starts as
 * the wrapped storage's path and can be replaced with SetFilePath. Because the base adapter
 * compares this order with the inner storage's, a .upt or .ihex path makes reads and writes
 * reverse 32-bit words whenever the inner storage reports Direct.
 */
using System;
using System.IO;
using Privito.Common.Bytes;

namespace Privito.Common.Ihex
{
  public class ImageStorageByteOrderByPathAdapter : ImageStorageAdapter
  {
    private string _filePath;

    public ImageStorageByteOrderByPathAdapter(ImageStorage storage, ushort pageMask = 0xFFFF)
      : base(storage, pageMask, ImageStorageByteOrder.Direct)
    {
      _filePath = storage.FilePath;
    }

    public override string FilePath { get { return _filePath; } }

    public override ImageStorageByteOrder ByteOrder
    {
      get
      {
        // The extension is lowercased, so ".HEX" matches too. Any other extension throws on every
        // access, which includes each read and write that checks the order.
        var extension = Path.GetExtension(this.FilePath).ToLower();
        if (extension == ".hex")
          return ImageStorageByteOrder.Direct;

        if (extension == ".upt" || extension == ".ihex")
          return ImageStorageByteOrder.Reversed;

        throw new InvalidOperationException(String.Format("Can'not recognize byte order by file extension: {0}", extension));
      }
    }

    /// <summary>
    /// Only the adapter's own path changes; the inner storage's path stays as it was.
    /// </summary>
    public void SetFilePath(string path)
    {
      _filePath = path;
    }
  }
}
