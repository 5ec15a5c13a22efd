/*
 * String helpers for trimming a repeated prefix, removing whitespace, hex-to-byte conversion,
 * formatting and unsigned integer parsing. The HexToUInt methods choose decimal or hex by
 * HexNumberConvertor.ContainsHexPrefix. HexOrDecToUInt64 tries a list of parsers in order.
 */
using System;
using System.Linq;
using System.Text;

namespace Privito.Common
{
  public static class StringExtensions
  {
    public static string TrimStart(this string target, string trimString)
    {
      if (target == null)
        throw new ArgumentException("target");
      if (trimString == null)
        throw new ArgumentException("trimString");

      var result = target;
      // Strips every repeat of the prefix, e.g. "0x0x1F".TrimStart("0x") gives "1F".
      while (result.StartsWith(trimString))
      {
        result = result.Substring(trimString.Length);
      }

      return result;
    }

    public static string RemoveWhiteSpace(this string input)
    {
      if (input == null)
        throw new ArgumentException("input");

      return new string(input.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }

    public static byte[] HexToBytes(this string hex)
    {
      if (hex == null)
        throw new ArgumentException("hex");

      hex = hex.Trim();
      if (hex == string.Empty)
      {
        return new byte[0];
      }

      // Only a lowercase "0x" is stripped. An odd digit count gets a leading zero, so "0xABC"
      // gives {0x0A, 0xBC}.
      hex = hex.TrimStart("0x");
      if (hex.Length % 2 == 1)
      {
        hex = "0" + hex;
      }
      return Enumerable.Range(0, hex.Length)
        .Where(x => x % 2 == 0)
        .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
        .ToArray();
    }

    public static bool IsUTF8(this string value)
    {
      // True when every character encodes as a single UTF-8 byte, i.e. ASCII-only text; "é" has
      // length 1 but needs two bytes.
      return Encoding.UTF8.GetByteCount(value) == value.Length;
    }

    public static string FormatWith(this string format, params object[] args)
    {
      if (format == null)
        throw new ArgumentNullException("format");

      return String.Format(format, args);
    }

    public static ulong HexOrDecToUInt64(this string value)
    {
      if (string.IsNullOrWhiteSpace(value))
        throw new ArgumentException("String is null or empty", "value");

      // The first parser takes decimal or "0x"-prefixed text. The second forces a prefix onto the
      // original value, so "1F" fails decimal parsing but then reads as 0x1F = 31.
      Func<string, ulong>[] parsers = new Func<string, ulong>[] {
          x => x.HexToUInt64(),
          x => ("0x" + value.TrimStart("0x")).HexToUInt64(),
      };

      // Any exception from a parser moves on to the next one. If every parser fails, the
      // ArgumentException below is thrown.
      foreach (var parser in parsers)
        try
        {
          return parser(value);
        }
        catch (Exception)
        {
          continue;
        }

      throw new ArgumentException("Could not parse value: " + value);
    }

    /// <summary>
    /// Text without a lowercase "0x" goes to decimal Parse; prefixed text is read as hex. The 32-
    /// and 64-bit variants below do the same.
    /// </summary>
    public static ushort HexToUInt16(this string value)
    {
        if (!HexNumberConvertor.ContainsHexPrefix(value))
            return ushort.Parse(value);

        return HexNumberConvertor.ToUInt16(value);
    }

    public static uint HexToUInt32(this string value)
    {
        if (!HexNumberConvertor.ContainsHexPrefix(value))
            return uint.Parse(value);

        return HexNumberConvertor.ToUInt32(value);
    }

    public static ulong HexToUInt64(this string value)
    {
        if (!HexNumberConvertor.ContainsHexPrefix(value))
            return ulong.Parse(value);

        return HexNumberConvertor.ToUInt64(value);
    }
  }
}
