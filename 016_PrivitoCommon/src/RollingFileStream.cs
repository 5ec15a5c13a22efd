/*
 * Write-only stream that writes to a base file. When a write begins after the current file has
 * reached the size limit, it rotates numbered backups (name.1.ext, name.2.ext, …) and reopens the
 * base file. All file access goes through IStreamHandler. WrittenBytes counts bytes since the last
 * open and is the only trigger for rolling.
 */
using System;
using System.IO;

namespace Privito.Common
{
  public class RollingFileStream : Stream
  {
    uint RollDeepSize { get; }
    uint RollFileSizeKb { get; }
    string BaseFilename { get; }
    string BaseFilenameNoExtension { get; }
    string Extension { get; }

    uint WrittenBytes { get; set; }
    uint RollingSizeInBytes { get; }

    private IStreamHandler _streamHandler;
    private Stream _innerStream;

    public RollingFileStream(string sessionPath, uint rollDeepSize, uint rollFileSizeKb)
      : this(sessionPath, rollDeepSize, rollFileSizeKb, new FileStreamHandler())
    {
    }

    public RollingFileStream(string sessionPath, uint rollDeepSize, uint rollFileSizeKb, IStreamHandler streamCreator)
    {
      BaseFilename = sessionPath;
      // For "logs/session.txt" this gives "logs/session" and ".txt", from which backup names such
      // as "logs/session.1.txt" are built.
      BaseFilenameNoExtension = Path.Combine(Path.GetDirectoryName(BaseFilename) ?? string.Empty, Path.GetFileNameWithoutExtension(BaseFilename));
      Extension = Path.GetExtension(BaseFilename);
      RollDeepSize = rollDeepSize;
      RollFileSizeKb = rollFileSizeKb;
      // Converts kilobytes to bytes by shifting left 10 bits, e.g. 64 gives 65536; 4194304 KB or
      // more no longer fits in the uint.
      RollingSizeInBytes = rollFileSizeKb << 10;
      _streamHandler = streamCreator;
      // The base file is opened during construction, before any write.
      OpenInnerStream();
    }

    public override bool CanRead => false;

    public override bool CanSeek => false;

    public override bool CanWrite => true;

    public override long Length => throw new NotImplementedException();

    public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

    public override void Flush()
    {
      _innerStream?.Flush();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && _innerStream != null)
      {
        // Closing goes through the handler; clearing the field makes a second Dispose skip it.
        CloseInnerStream();
        _innerStream = null;
      }
      base.Dispose(disposing);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      throw new NotImplementedException();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
      throw new NotImplementedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      MaintainInnerStream();
      WriteToInnerStream(buffer, offset, count);
    }

    private void MaintainInnerStream()
    {
      // The limit is tested before writing, so one write can carry the file past it. With a
      // 1024-byte limit and 1000 bytes written, a 100-byte write still lands (1100), and the next
      // write rolls.
      if (WrittenBytes >= RollingSizeInBytes)
      {
        // The stream must be closed before its file is moved, and the base name must be free
        // before it is reopened.
        CloseInnerStream();
        RollFiles();
        OpenInnerStream();
      }
    }

    private void CloseInnerStream()
    {
      _streamHandler.Close();
    }

    private void RollFiles()
    {
      // Moves from the highest index down so each move lands on a name just vacated, e.g. depth 3
      // moves .2 to .3, then .1 to .2, then the base file to .1. With depth 1 the loop is skipped.
      for (uint i = RollDeepSize - 1; i > 0; i--)
      {
        string source = string.Format("{0}.{1}{2}", BaseFilenameNoExtension, i, Extension);
        string dest = string.Format("{0}.{1}{2}", BaseFilenameNoExtension, i + 1, Extension);
        if (_streamHandler.FileExists(source))
          RollFile(source, dest);
      }

      RollFile(BaseFilename, BaseFilenameNoExtension + ".1" + Extension);
    }

    private void RollFile(string source, string dest)
    {
      // An existing destination is deleted first, because File.Move throws when the destination
      // exists; this is how the oldest backup is dropped.
      if (_streamHandler.FileExists(dest))
        _streamHandler.Delete(dest);

      _streamHandler.Move(source, dest);
    }

    private void OpenInnerStream()
    {
      _innerStream = _streamHandler.OpenStream(BaseFilename);
      WrittenBytes = 0;
    }

    void WriteToInnerStream(byte[] buffer, int offset, int count)
    {
      _innerStream?.Write(buffer, offset, count);
      // The count is added even when there is no inner stream to write to.
      WrittenBytes += (uint)count;
    }
  }
}
