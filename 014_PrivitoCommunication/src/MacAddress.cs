/*
 * Holds a six-byte hardware address in a private array that is copied on the way in and on the way
 * out, so an instance never changes after construction. Text input is accepted by stripping
 * separators and checking for exactly twelve hex digits. Equality, hashing and both operators
 * compare the byte contents.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Privito.Communication
{
    /// <summary>
    /// A 6-byte Ethernet address. Text is read with or without separators ("-", ":", ".") and
    /// printed as "AA-BB-CC-DD-EE-FF"; ToString(separator) picks another separator, "" none.
    /// </summary>
    public sealed class MacAddress : IEquatable<MacAddress>
    {
        public const int Length = 6;

        public static MacAddress Empty { get; } = new MacAddress(new byte[Length]);

        public static MacAddress Broadcast { get; } = new MacAddress(Enumerable.Repeat((byte)0xFF, Length).ToArray());

        private readonly byte[] _bytes;

        public MacAddress(byte[] bytes)
        {
            if (bytes == null || bytes.Length != Length)
            {
                throw new ArgumentException($"MAC address must be {Length} bytes long.");
            }

            _bytes = (byte[])bytes.Clone();
        }

        public MacAddress(string text)
        {
            // Separators are removed wherever they occur, not only between pairs, so
            // "AABB.CCDD.EEFF" and "aa:bb:cc:dd:ee:ff" both leave 12 digits; Trim runs afterwards,
            // so outer spaces pass but inner spaces fail the hex check.
            var digits = (text ?? string.Empty).Replace("-", "").Replace(":", "").Replace(".", "").Trim();
            if (digits.Length != Length * 2 || !digits.All(Uri.IsHexDigit))
            {
                throw new ArgumentException($"Invalid MAC address '{text}'.");
            }

            // Digit pairs at offsets 0, 2, 4, 6, 8 and 10 become bytes in order, e.g.
            // "0A1B2C3D4E5F" gives 0x0A first and 0x5F last.
            _bytes = Enumerable.Range(0, Length).Select(i => byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber)).ToArray();
        }

        public byte[] Bytes => (byte[])_bytes.Clone();

        public override string ToString() => ToString("-");

        public string ToString(string separator)
        {
            return string.Join(separator ?? string.Empty, _bytes.Select(x => x.ToString("X2")));
        }

        public bool Equals(MacAddress other) => other is not null && _bytes.SequenceEqual(other._bytes);

        public override bool Equals(object obj) => Equals(obj as MacAddress);

        /// <summary>
        /// The hash depends on byte order: for 01-02-... it starts at 17*31+1 = 528, then 528*31+2
        /// = 16370, and int arithmetic wraps on overflow.
        /// </summary>
        public override int GetHashCode() => _bytes.Aggregate(17, (hash, x) => hash * 31 + x);

        public static bool operator ==(MacAddress left, MacAddress right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(MacAddress left, MacAddress right) => !(left == right);
    }
}
