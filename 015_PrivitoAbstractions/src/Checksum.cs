/*
 * Holds checksum bytes as a value type that is compared and hashed by content, with an explicit
 * uint conversion to four big-endian bytes.
 */
using System;
using System.Linq;
using Privito.Common;

namespace Privito.Abstractions
{
    /// <summary>
    /// Checksum bytes of a bank or image as stored (1 or 4 bytes, big-endian); compared by content.
    /// </summary>
    public struct Checksum : IEquatable<Checksum>
    {
        public static readonly Checksum Empty = new Checksum(new byte[0]);

        readonly byte[] _data;

        public Checksum(byte[] data)
        {
            // Copies the input so later changes to the caller's array leave the checksum
            // unchanged; null becomes empty.
            _data = data?.ToArray() ?? new byte[0];
        }

        /// <summary>
        /// A default(Checksum) has a null field, and this guard makes it compare equal to Empty.
        /// </summary>
        public byte[] Data => _data ?? new byte[0];

        /// <summary>
        /// For example, 0x1A2B3C4D gives the bytes 1A 2B 3C 4D.
        /// </summary>
        public static explicit operator Checksum(uint value) =>
            new Checksum(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });

        public bool Equals(Checksum other) => Data.SequenceEqual(other.Data);

        public override bool Equals(object obj) => obj is Checksum other && Equals(other);

        public override int GetHashCode() => Data.Aggregate(17, (h, b) => h * 31 + b);

        public static bool operator ==(Checksum a, Checksum b) => a.Equals(b);

        public static bool operator !=(Checksum a, Checksum b) => !a.Equals(b);

        /// <summary>
        /// Hex digits, e.g. "1A2B3C4D".
        /// </summary>
        public override string ToString() => Data.ToHex();
    }
}
