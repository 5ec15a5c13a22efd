using System;
using System.Globalization;
using System.Linq;

namespace ValUE.Common.Utilities
{
    /// <summary>
    /// A byte sequence given as hex digits, shown as "0x" and the digits.
    /// </summary>
    public class ByteSequencer
    {
        /// <summary>
        /// Parses hex digits, most significant first; an odd count gets a leading zero.
        /// </summary>
        public ByteSequencer(string hexDigits)
        {
            var digits = (hexDigits ?? string.Empty).Trim();
            if (digits.Length % 2 == 1)
                digits = "0" + digits;

            Bytes = Enumerable.Range(0, digits.Length / 2)
                .Select(i => byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                .ToArray();
        }

        public static ByteSequencer Create(ulong value) => new ByteSequencer(value.ToString("X", CultureInfo.InvariantCulture));

        public byte[] Bytes { get; }

        public override string ToString() => "0x" + string.Concat(Bytes.Select(x => x.ToString("X2", CultureInfo.InvariantCulture)));
    }
}
