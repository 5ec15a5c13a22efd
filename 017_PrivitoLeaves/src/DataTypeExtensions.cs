/*
 * Classifies LeafType values and maps them to CLR types: IsInteger picks the three number-valued
 * kinds, IsLeafDataType adds the two string kinds and Octet, and GetSystemType gives a storage
 * type for exactly those six kinds.
 */
using System;

namespace Privito.Leaves
{
    public static class DataTypeExtensions
    {
        public static bool IsInteger(this LeafType type)
        {
            return type == LeafType.Integer
                || type == LeafType.IntegerHex
                || type == LeafType.Enum;
        }

        public static bool IsLeafDataType(this LeafType type)
        {
            return type == LeafType.Integer
                || type == LeafType.IntegerHex
                || type == LeafType.Enum
                || type == LeafType.String
                || type == LeafType.UnicodeString
                || type == LeafType.Octet;
        }

        /// <summary>
        /// Integer, IntegerHex and Enum all map to UInt64, so an Enum value is stored as its
        /// number. Every kind accepted by IsLeafDataType maps here without throwing; any other kind
        /// raises ArgumentException.
        /// </summary>
        public static Type GetSystemType(this LeafType type)
        {
            switch (type)
            {
                case LeafType.Integer:
                case LeafType.IntegerHex:
                case LeafType.Enum:
                    return typeof(UInt64);
                case LeafType.String:
                case LeafType.UnicodeString:
                    return typeof(String);
                case LeafType.Octet:
                    return typeof(Byte[]);
                default:
                    throw new ArgumentException("type");
            }
        }
    }
}
