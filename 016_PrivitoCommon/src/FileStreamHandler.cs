/*
 * Implements IStreamHandler with System.IO.File calls on the local file system. OpenStream keeps
 * the stream it returns, so Close acts on the stream from the most recent OpenStream.
 */
using System.IO;

namespace Privito.Common
{
  public class FileStreamHandler : IStreamHandler
  {
    private Stream _innerStream;

    public void Close()
    {
      _innerStream.Close();
    }

    public void Delete(string path)
    {
      File.Delete(path);
    }

    public bool FileExists(string source)
    {
      return File.Exists(source);
    }

    public void Move(string source, string dest)
    {
      File.Move(source, dest);
    }

    public Stream OpenStream(string baseFilename)
    {
      _innerStream = File.OpenWrite(baseFilename);
      return _innerStream;
    }
  }
}
