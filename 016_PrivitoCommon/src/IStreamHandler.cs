/*
 * Groups path-based file operations and stream opening behind one interface, keyed by string
 * paths.
 */
using System.IO;

namespace Privito.Common
{
  public interface IStreamHandler
  {
    void Close();
    void Delete(string path);
    bool FileExists(string source);
    void Move(string source, string dest);
    Stream OpenStream(string baseFilename);
  }
}
