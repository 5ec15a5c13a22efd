using System;
using System.Linq;

namespace Privito.Common.Bytes
{
  /// <summary>
  /// Big-endian conversions: the most significant byte comes first, e.g. 0x12345678 is 12 34 56 78.
  /// </summary>
  public static class ByteConverter
  {
    private static ulong Read(byte[] bytes, int offset, int size)
    {
      if (bytes == null)
        throw new ArgumentNullException(nameof(bytes));
      if (offset < 0 || offset + size > bytes.Length)
        throw new ArgumentOutOfRangeException(nameof(offset), $"Cannot read {size} bytes at {offset} from {bytes.Length} bytes.");
      ulong result = 0;
      for (int i = 0; i < size; i++)
        result = (result << 8) | bytes[offset + i];
      return result;
    }

    private static void Write(ulong value, byte[] dst, int offset, int size)
    {
      for (int i = size - 1; i >= 0; i--, value >>= 8)
        dst[offset + i] = (byte)value;
    }

    private static byte[] GetBytes(ulong value, int size)
    {
      var bytes = new byte[size];
      Write(value, bytes, 0, size);
      return bytes;
    }

    public static ushort ToUInt16(byte[] bytes, int offset = 0) => (ushort)Read(bytes, offset, 2);
    public static short ToInt16(byte[] bytes, int offset = 0) => (short)Read(bytes, offset, 2);
    public static uint ToUInt32(byte[] bytes, int offset = 0) => (uint)Read(bytes, offset, 4);
    public static int ToInt32(byte[] bytes, int offset = 0) => (int)Read(bytes, offset, 4);
    public static ulong ToUInt64(byte[] bytes, int offset = 0) => Read(bytes, offset, 8);
    public static long ToInt64(byte[] bytes, int offset = 0) => (long)Read(bytes, offset, 8);

    /// <summary>
    /// Joins two 32-bit halves: high is the upper word.
    /// </summary>
    public static ulong ToUInt64(uint high, uint low) => ((ulong)high << 32) | low;

    /// <summary>
    /// Reads consecutive 32-bit words; trailing bytes short of a word are ignored.
    /// </summary>
    public static uint[] ToUInt32Array(byte[] bytes)
    {
      return Enumerable.Range(0, bytes.Length / 4).Select(i => ToUInt32(bytes, i * 4)).ToArray();
    }

    public static byte[] GetBytes(ushort value) => GetBytes(value, 2);
    public static byte[] GetBytes(uint value) => GetBytes(value, 4);
    public static byte[] GetBytes(int value) => GetBytes((uint)value, 4);
    public static byte[] GetBytes(ulong value) => GetBytes(value, 8);

    /// <summary>
    /// Serialises a value of an integral, bool, IntPtr (a native handle, 8 bytes) or enum type (enums by their
    /// underlying type).
    /// </summary>
    public static byte[] GetBytes(Type type, object value)
    {
      if (type.IsEnum)
        type = Enum.GetUnderlyingType(type);
      var size = SizeOf(type);
      ulong raw = type == typeof(bool) ? ((bool)value ? 1UL : 0UL)
        : type == typeof(ulong) ? Convert.ToUInt64(value)
        : type == typeof(IntPtr) ? unchecked((ulong)((IntPtr)value).ToInt64())
        : unchecked((ulong)Convert.ToInt64(value));
      return GetBytes(raw, size);
    }

    internal static int SizeOf(Type type)
    {
      if (type == typeof(byte) || type == typeof(sbyte) || type == typeof(bool)) return 1;
      if (type == typeof(short) || type == typeof(ushort)) return 2;
      if (type == typeof(int) || type == typeof(uint)) return 4;
      if (type == typeof(long) || type == typeof(ulong) || type == typeof(IntPtr)) return 8;
      throw new NotSupportedException($"Type {type} is not supported.");
    }

    public static void CopyBytes(uint value, byte[] dst, int offset) => Write(value, dst, offset, 4);
    public static void CopyBytes(int value, byte[] dst, int offset) => Write((uint)value, dst, offset, 4);
    public static void CopyBytes(ushort value, byte[] dst, int offset) => Write(value, dst, offset, 2);
    public static void CopyBytes(short value, byte[] dst, int offset) => Write((ushort)value, dst, offset, 2);

    private static uint Mask(uint offset, uint length) => (uint)(((1UL << (int)length) - 1) << (int)offset);

    private static int Shift(uint mask)
    {
      int shift = 0;
      while (mask != 0 && (mask & 1) == 0) { mask >>= 1; shift++; }
      return shift;
    }

    /// <summary>
    /// Returns length bits of value starting at bit offset, shifted down to bit 0.
    /// </summary>
    public static uint ExtractField(uint value, int offset, int length) => ExtractField(value, (uint)offset, (uint)length);
    public static uint ExtractField(this uint value, uint offset, uint length) => ExtractField(value, Mask(offset, length));

    /// <summary>
    /// Returns the bits of value selected by mask, shifted down to bit 0.
    /// </summary>
    public static uint ExtractField(uint value, uint mask) => (value & mask) >> Shift(mask);
    public static byte ExtractField(byte value, byte mask) => (byte)ExtractField((uint)value, (uint)mask);

    /// <summary>
    /// Replaces the bits selected by mask with field, shifted up to the mask's lowest bit.
    /// </summary>
    public static uint ApplyField(uint value, uint field, uint mask) => (value & ~mask) | ((field << Shift(mask)) & mask);
    public static byte ApplyField(byte value, byte field, byte mask) => (byte)ApplyField((uint)value, (uint)field, (uint)mask);
    public static uint ApplyField(this uint value, uint field, uint offset, uint length) => ApplyField(value, field, Mask(offset, length));

    public static ushort ReverseBytes(ushort value) => (ushort)((value >> 8) | (value << 8));

    public static uint ReverseBytes(uint value)
    {
      return (value >> 24) | ((value >> 8) & 0xFF00) | ((value << 8) & 0xFF0000) | (value << 24);
    }

    /// <summary>
    /// Reverses the byte order of every whole 32-bit word in place; a trailing partial word stays.
    /// </summary>
    public static void Reverse32BitWords(byte[] data)
    {
      for (int i = 0; i + 4 <= data.Length; i += 4)
        Array.Reverse(data, i, 4);
    }

    /// <summary>
    /// Pads data with zeros to a multiple of 4 bytes, in front or at the end.
    /// </summary>
    public static byte[] Align32(byte[] data, bool padFront = false)
    {
      var padding = new byte[(4 - data.Length % 4) % 4];
      return (padFront ? padding.Concat(data) : data.Concat(padding)).ToArray();
    }
  }
}
