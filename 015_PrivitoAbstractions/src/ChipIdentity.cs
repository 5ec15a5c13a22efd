using System.Linq;
using Privito.Common;

namespace Privito.Abstractions
{
    /// <summary>
    /// The unique chip id bytes; compared by content. A class, so that both ChipIdentity and
    /// ChipIdentity? name the same type.
    /// </summary>
    public class ChipIdentity
    {
        public static readonly ChipIdentity Empty = new ChipIdentity(new byte[0]);

        public ChipIdentity(byte[] bytes)
        {
            Bytes = bytes?.ToArray() ?? new byte[0];
        }

        public byte[] Bytes { get; }

        public override bool Equals(object obj) => obj is ChipIdentity other && Bytes.SequenceEqual(other.Bytes);

        public override int GetHashCode() => Bytes.Aggregate(17, (h, b) => h * 31 + b);

        public static bool operator ==(ChipIdentity a, ChipIdentity b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ChipIdentity a, ChipIdentity b) => !(a == b);

        /// <summary>
        /// Hex bytes joined by the given separator.
        /// </summary>
        public string ToString(string separator) => Bytes.ToHex(separator);

        public override string ToString() => ToString("-");
    }
}
