using System;
using System.Linq;
using System.Text;

namespace Privito.Common.Bytes
{
  /// <summary>
  /// Sequential big-endian reader over a byte array. A read past the end throws and leaves the
  /// position unchanged.
  /// </summary>
  public class ByteReader
  {
    private readonly byte[] _data;
    private int _position;

    public ByteReader(byte[] data)
    {
      _data = data ?? throw new ArgumentNullException(nameof(data));
    }

    public int BytesRead => _position;
    public int BytesLeft => _data.Length - _position;

    public bool CanRead() => BytesLeft > 0;
    public bool CanRead(int count) => count >= 0 && BytesLeft >= count;
    public bool CanReadBytes(int count) => CanRead(count);

    public void Reset() => _position = 0;

    public byte[] ReadBytes(int count)
    {
      if (!CanRead(count))
        throw new IndexOutOfRangeException($"Cannot read {count} bytes at {_position}: {BytesLeft} left.");
      var result = new byte[count];
      Array.Copy(_data, _position, result, 0, count);
      _position += count;
      return result;
    }

    public T ReadBytes<T>(int count, Func<byte[], T> convert) => convert(ReadBytes(count));

    public byte[] ReadToEnd() => ReadBytes(BytesLeft);

    public byte ReadByte() => ReadBytes(1)[0];
    public ushort ReadUInt16() => ByteConverter.ToUInt16(ReadBytes(2));
    public uint ReadUInt32() => ByteConverter.ToUInt32(ReadBytes(4));
    public int ReadInt32() => ByteConverter.ToInt32(ReadBytes(4));
    public ulong ReadUInt64() => ByteConverter.ToUInt64(ReadBytes(8));

    /// <summary>
    /// Reads ASCII up to a zero byte and consumes the zero; without one, reads to the end.
    /// </summary>
    public string ReadNullTerminatedString()
    {
      var end = Array.IndexOf(_data, (byte)0, _position);
      var text = Encoding.ASCII.GetString(ReadBytes((end < 0 ? _data.Length : end) - _position));
      if (end >= 0)
        _position++;
      return text;
    }

    /// <summary>
    /// Reads a value of an integral, bool or enum type, the counterpart of ByteConverter.GetBytes(Type, object).
    /// </summary>
    public object ReadType(Type type)
    {
      var valueType = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
      var bytes = ReadBytes(ByteConverter.SizeOf(valueType));
      ulong raw = bytes.Aggregate(0UL, (acc, b) => (acc << 8) | b);
      object value = valueType == typeof(bool) ? raw != 0
        : valueType == typeof(sbyte) ? (sbyte)raw
        : valueType == typeof(short) ? (short)raw
        : valueType == typeof(int) ? (int)raw
        : valueType == typeof(long) ? (long)raw
        : valueType == typeof(IntPtr) ? new IntPtr((long)raw)
        : Convert.ChangeType(raw, valueType);
      return type.IsEnum ? Enum.ToObject(type, value) : value;
    }
  }
}
