/*
 * Validates hex text and converts between byte arrays and uppercase hex strings, with an optional
 * separator between byte pairs. ToBytes strips whitespace and the separator just as IsHex does,
 * then parses the text two characters at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privito.Common
{
  public static class HexString
  {
    static readonly Regex _regexWhiteSpace = new Regex(@"\s+");

    /// <summary>
    /// Whitespace is removed anywhere, then the separator; the remaining text is checked. An empty
    /// string has even length, so it counts as hex.
    /// </summary>
    public static bool IsHex(string value, string separator = "")
    {
      if (value == null)
        return false;

      value = _regexWhiteSpace.Replace(value, string.Empty);
      if (!string.IsNullOrEmpty(separator))
        value = value.Replace(separator, string.Empty);

      // An odd digit count leaves half a byte, e.g. "ABC" returns false.
      if (value.Length%2 != 0)
      {
        return false;
      }

      return value.All(c => IsHex(c));
    }

    public static bool IsHex(char c)
    {
      return ((c >= '0') && (c <= '9')) ||
             ((c >= 'a') && (c <= 'f')) ||
             ((c >= 'A') && (c <= 'F'));
    }

    public static string ToHex(this byte[] bytes, string separator = "")
    {
      return ToHex(bytes, bytes.Length, separator);
    }

    /// <summary>
    /// Output stops at length bytes, e.g. {0x0A, 0xFF, 0x01} with length 2 and separator ":" gives
    /// "0A:FF". The separator is never appended after the last pair.
    /// </summary>
    public static string ToHex(this byte[] bytes, int length, string separator = "")
    {
      if (bytes == null)
        throw new ArgumentNullException("bytes");

      if (bytes.Length == 0)
        return string.Empty;

      var count = Math.Min(length, bytes.Length);
      var sb = new StringBuilder(bytes.Length*2);
      for (var i = 0; i < count; i++)
      {
        sb.Append(bytes[i].ToString("X2"));
        if (!string.IsNullOrEmpty(separator) && i < count - 1)
          sb.Append(separator);
      }

      return sb.ToString();
    }

    public static byte[] ToBytes(string input, string separator = "")
    {
      if (input == null)
        throw new ArgumentNullException("input");

      input = _regexWhiteSpace.Replace(input, string.Empty);

      if (!IsHex(input, separator))
        throw new ArgumentException("Input is not valid hex string.", "input");

      if (!string.IsNullOrEmpty(separator))
        input = input.Replace(separator, string.Empty);


      // Takes the even start indexes 0, 2, 4, … and parses each two-character pair, so "0a FF"
      // gives {0x0A, 0xFF}.
      return Enumerable.Range(0, input.Length)
        .Where(x => x%2 == 0)
        .Select(x => Convert.ToByte(input.Substring(x, 2), 16))
        .ToArray();
    }
  }
}
