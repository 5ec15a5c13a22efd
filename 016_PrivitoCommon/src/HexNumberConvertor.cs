/*
 * Parses numeric text into bytes or unsigned integers. The text is either decimal or hex carrying
 * a "0x" prefix.
 */
using System;

namespace Privito.Common
{
  public class HexNumberConvertor
  {
    static readonly string HEX_PREFIX = "0x";

    /// <summary>
    /// The check is case-sensitive, so "0X1F" is not treated as hex; text shorter than two
    /// characters returns false.
    /// </summary>
    public static bool ContainsHexPrefix(string value)
    {
      if (value.Length < HEX_PREFIX.Length)
        return false;

      return value.Substring(0, HEX_PREFIX.Length).Equals(HEX_PREFIX);
    }

    public static byte[] ConvertNumber(string value)
    {
      if (ContainsHexPrefix(value))
        return value.Substring(HEX_PREFIX.Length).HexToBytes();

      // The decimal path always yields eight bytes in machine byte order, e.g. "1" on a
      // little-endian machine gives 01 00 00 00 00 00 00 00.
      return BitConverter.GetBytes(ulong.Parse(value));
    }

    public static uint ConvertNumberUint(string value)
    {
      // Unlike ContainsHexPrefix, this lowercases first, so "0X1F" also parses as hex and gives
      // 31; Convert.ToUInt32 in base 16 accepts the prefix itself.
      if (value.ToLower().StartsWith("0x"))
        return Convert.ToUInt32(value, 16);

      return Convert.ToUInt32(value);
    }

    /// <summary>
    /// Drops the first two characters without checking them, so callers test ContainsHexPrefix
    /// first, as the HexToUInt methods in StringExtensions do.
    /// </summary>
    public static ushort ToUInt16(string value)
    {
      return Convert.ToUInt16(value.Substring(HEX_PREFIX.Length), 16);
    }

    public static uint ToUInt32(string value)
    {
      return Convert.ToUInt32(value.Substring(HEX_PREFIX.Length), 16);
    }

    public static ulong ToUInt64(string value)
    {
      return Convert.ToUInt64(value.Substring(HEX_PREFIX.Length), 16);
    }
  }
}
