using Privito.Common.Bytes;
using System;
using System.Collections.Generic;

namespace Privito.Leaves {
    /// <summary>
    /// Represents the uint32 address of a LEAF item.
    /// </summary>
    public struct LeafAddress: IComparable<LeafAddress> {
        public static readonly LeafAddress VersionID = new LeafAddress(0x00, 0x01, 0x03, 0x00); // 0.1.3.0
        public static readonly LeafAddress Msio = new LeafAddress(0x00, 0x01, 0x0B, 0x13); // 0.1.11.19

        /// <summary>
        /// The packed value is the only state. Equality, hashing, ordering and both implicit
        /// conversions use it directly, so any uint32 is a valid address.
        /// </summary>
        private uint _address;

        /// <summary>
        /// Gets the uint32 address.
        /// </summary>
        public uint Address => _address;

        /// <summary>
        /// Initializes a new instance of the <see cref="LeafAddress" /> struct.
        /// </summary>
        /// <param name="b1">uint8 - First byte</param>
        /// <param name="b2">uint8 - Second byte</param>
        /// <param name="b3">uint8 - Third byte</param>
        /// <param name="b4">uint8 - Fourth byte</param>
        public LeafAddress(byte b1, byte b2, byte b3, byte b4) : this(ByteConverter.ToUInt32(new byte[] { b1, b2, b3, b4 })) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeafAddress" /> struct.
        /// </summary>
        /// <param name="address">The uint32 address.</param>
        public LeafAddress(UInt32 address) {
            _address = address;
        }

        /// <summary>
        /// Serializes the current instance into an array of 4 uint8, from least significant byte to most significant byte.
        /// </summary>
        /// <returns>The 4 uint8 values in an array, from the least significant byte to the most significant byte</returns>
        public byte[] Serialize() {
            // BranchId, CategoryId and NameId take bytes 1, 2 and 3 of this array; byte 0 has no
            // accessor.
            return ByteConverter.GetBytes(_address);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // Prints the four serialized bytes in decimal, separated by dots, in the order
            // Serialize returns them. This is the dotted form Parse(string) reads.
            byte[] bytes = Serialize();
            return string.Format($"{bytes[0]}.{bytes[1]}.{bytes[2]}.{bytes[3]}");
        }
        /// <summary>Returns the string representation of the value of this instance, as specified by the specified format.</summary>
        /// <param name="format">A numeric format specifier.</param>
        /// <returns>The string representation of the value of this instance, as specified by format.</returns>
        public string ToString(String format) {
            // Formats the packed uint32 itself, not the dotted form; for example "X8" gives eight
            // hex digits.
            return _address.ToString(format);
        }

        /// <summary>
        /// Gets the branch identifier.
        /// </summary>
        public byte BranchId => Serialize()[1];

        /// <summary>
        /// Gets the category identifier.
        /// </summary>
        public byte CategoryId => Serialize()[2];

        /// <summary>
        /// Gets the name identifier.
        /// </summary>
        public byte NameId => Serialize()[3];

        /// <summary>Returns a value indicating whether this instance is equal to a specified <see cref="T:System.Object" /> value.</summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>true if obj is an instance of <see cref="T:System.Object" /> and equals the value of this instance; otherwise, false.</returns>
        public override bool Equals(object obj) {
            // Only a boxed LeafAddress can be equal. A boxed uint32 with the same value is not,
            // even though the implicit conversion exists.
            return ((obj is LeafAddress) && (this == ((LeafAddress)obj)));
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode() {
            // The same packed value gives the same hash, matching ==, so addresses can serve as
            // dictionary keys.
            return _address.GetHashCode();
        }

        /// <summary>
        /// Compares two <see cref="LeafAddress" /> instances for equality.
        /// </summary>
        /// <param name="left">LEFT operand.</param>
        /// <param name="right">RIGHT operand.</param>
        /// <returns><c>true</c> if operands are equal; otherwise, <c>false</c>.</returns>
        public static bool operator ==(LeafAddress left, LeafAddress right) {
            return left._address == right._address;
        }

        /// <summary>
        /// Compares two <see cref="LeafAddress" /> instances for inequality.
        /// </summary>
        /// <param name="left">LEFT operand.</param>
        /// <param name="right">RIGHT operand.</param>
        /// <returns><c>true</c> if operands are not equal; otherwise, <c>false</c>.</returns>
        public static bool operator !=(LeafAddress left, LeafAddress right) {
            return !(left == right);
        }

        /// <summary>
        /// Defines an implicit conversion of a <see cref="LeafAddress" /> instance to its <see cref="UInt32" /> representation.
        /// </summary>
        public static implicit operator UInt32(LeafAddress other) {
            return other._address;
        }

        /// <summary>
        /// Defines an implicit conversion of a <see cref="UInt32" /> instance to its <see cref="LeafAddress" /> representation.
        /// </summary>
        public static implicit operator LeafAddress(UInt32 other) {
            // Lets plain uint32 values be passed wherever a LeafAddress is expected.
            return new LeafAddress(other);
        }

        #region IComparable<LeafAddress> Membres

        /// <summary>Elementwise comparison.</summary>
        /// <param name="other"></param>
        /// <returns>The <see cref="IComparable.CompareTo"/> of the internal <see cref="UInt32"/> representation.</returns>
        public int CompareTo(LeafAddress other) {
            // Orders by the packed uint32, not by the dotted text as a string.
            return _address.CompareTo(other._address);
        }

        #endregion

        #region PARSE

        /// <summary>
        /// Parses LEAF address from its byte representation.
        /// </summary>
        /// <param name="bytes">The 4 bytes of the address.</param>
        /// <returns>A <see cref="LeafAddress"/> instance.</returns>
        /// <exception cref="System.ArgumentException">The <paramref name="bytes"/> length is not 4!</exception>
        public static LeafAddress Parse(byte[] bytes) {
            // Exactly four bytes are required; a null array throws NullReferenceException here
            // rather than ArgumentException.
            if(bytes.Length != 4) {
                throw new ArgumentException(@"bytes");
            }
            return new LeafAddress(bytes[0], bytes[1], bytes[2], bytes[3]);
        }

        /// <summary>
        /// Parses LEAF address from its string representation.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>A <see cref="LeafAddress"/> instance.</returns>
        /// <example>
        /// 1.2.3.4
        /// </example>
        /// <exception cref="System.ArgumentException">Address part cannot be parsed to <see cref="byte"/>!</exception>
        public static LeafAddress Parse(string address) {
            List<byte> address_bytes = new List<byte>();
            string[] address_parts = address.Split(".".ToCharArray());
            foreach(string bp in address_parts) {
                if(!byte.TryParse(bp, out byte result)) {
                    throw new ArgumentException(@"address");
                }
                address_bytes.Add(result);
            }

            return Parse(address_bytes.ToArray());

        }

        #endregion
    }
}
