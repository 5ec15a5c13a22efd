/*
 * Turns a byte buffer into ASCII text after dropping every zero byte. Empty input gives null, but
 * input made only of zero bytes gives an empty string.
 */
using System.Linq;
using System.Text;

namespace Privito.Discovering.Hif
{
    internal static class DescriptionHelper
    {
        public static string GetString(byte[] data)
        {
            byte[] filteredData = data.Where(ch => ch != 0).ToArray();
            if (data.Length == 0)
            {
                return null;
            }

            return Encoding.ASCII.GetString(filteredData);
        }
    }
}
