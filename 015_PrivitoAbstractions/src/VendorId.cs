/*
 * The constructor copies the input array. A null array and a default struct both read as empty, so
 * they compare equal and hash alike.
 */
using System;
using System.Linq;
using Privito.Common;

namespace Privito.Abstractions
{
    /// <summary>
    /// Vendor id bytes read from the chip; compared by content.
    /// </summary>
    public struct VendorId : IEquatable<VendorId>
    {
        readonly byte[] _bytes;

        public VendorId(byte[] bytes)
        {
            _bytes = bytes?.ToArray() ?? new byte[0];
        }

        public byte[] Bytes => _bytes ?? new byte[0];

        public bool Equals(VendorId other) => Bytes.SequenceEqual(other.Bytes);

        public override bool Equals(object obj) => obj is VendorId other && Equals(other);

        /// <summary>
        /// Folds the bytes from a seed of 17; bytes 01 02 give (17*31+1)*31+2 = 16370.
        /// </summary>
        public override int GetHashCode() => Bytes.Aggregate(17, (h, b) => h * 31 + b);

        public override string ToString() => Bytes.ToHex();
    }
}
