/*
 * Value type pairing two byte addresses, with equality and hashing over both bytes so it can key
 * dictionaries and sets; two addresses are equal only when both bytes match.
 */
using System;

namespace Privito.Communication.Acmp
{
    /// <summary>
    /// The logical and physical I2C addresses of one ACMP device; printed "LL-PP" in hex.
    /// </summary>
    public struct AcmpAddress : IEquatable<AcmpAddress>
    {
        public AcmpAddress(byte logical, byte physical)
        {
            Logical = logical;
            Physical = physical;
        }

        public byte Logical { get; }

        public byte Physical { get; }

        public override string ToString() => $"{Logical:X2}-{Physical:X2}";

        public bool Equals(AcmpAddress other) => Logical == other.Logical && Physical == other.Physical;

        public override bool Equals(object obj) => obj is AcmpAddress other && Equals(other);

        /// <summary>
        /// Logical fills the high byte and Physical the low one, so each pair gets its own hash;
        /// e.g. 0x12 and 0x34 give 0x1234.
        /// </summary>
        public override int GetHashCode() => (Logical << 8) | Physical;

        public static bool operator ==(AcmpAddress left, AcmpAddress right) => left.Equals(right);

        public static bool operator !=(AcmpAddress left, AcmpAddress right) => !left.Equals(right);
    }
}
