/*
 * Extension that formats a byte array as uppercase two-digit hex, with an optional separator
 * between bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace Privito.Common.Converters
{
  public static class ConvertersExtensions
  {
    /// <summary>
    /// Example: { 0x0A, 0xFF } with separator ":" gives "0A:FF". With the default separator the
    /// result is "0AFF". A null array throws, and an empty array gives an empty string.
    /// </summary>
    public static string ToHexString(this byte[] array, string separator = "")
    {
      if (array == null) throw new ArgumentNullException(nameof(array));

      if (array.Length == 0) return string.Empty;

      var result = new StringBuilder(array.Length * 2);

      for (int i = 0; i < array.Length; i++)
      {
        result.Append(array[i].ToString("X2"));

        // only append when it's not the last element 
        if (separator != string.Empty && i < array.Length - 1)
        {
          result.Append(separator);
        }
      }

      return result.ToString();
    }
  }
}
