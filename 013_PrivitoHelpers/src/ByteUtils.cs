/*
 * Thin static facade over ByteConverter and HexString. Every method passes its arguments through
 * unchanged and returns the result, so byte order, bounds checks and exceptions are whatever those
 * classes define. The members fall into four groups: integers to bytes, bytes to integers with an
 * optional start index, hex text conversion, and reading or writing bit fields inside 32-bit
 * values.
 */
using System;
using System.Text;
using Privito.Common;
using Privito.Common.Bytes;

namespace Privito.Helpers
{
    // Byte and string conversion utilities
    public static class ByteUtils
    {
        public static byte[] GetBytes(ushort value)
        {
            return ByteConverter.GetBytes(value);
        }

        public static byte[] GetBytes(uint value)
        {
            return ByteConverter.GetBytes(value);
        }

        public static byte[] GetBytes(ulong value)
        {
            return ByteConverter.GetBytes(value);
        }

        /// <summary>
        /// Overloads without an index pass only the array to ByteConverter. Overloads with an index
        /// read the value starting at that position in the array.
        /// </summary>
        public static short ToInt16(byte[] bytes)
        {
            return ByteConverter.ToInt16(bytes);
        }

        public static short ToInt16(byte[] bytes, int index)
        {
            return ByteConverter.ToInt16(bytes, index);
        }

        public static int ToInt32(byte[] bytes)
        {
            return ByteConverter.ToInt32(bytes);
        }

        public static int ToInt32(byte[] bytes, int index)
        {
            return ByteConverter.ToInt32(bytes, index);
        }

        public static long ToInt64(byte[] bytes)
        {
            return ByteConverter.ToInt64(bytes);
        }

        public static long ToInt64(byte[] bytes, int index)
        {
            return ByteConverter.ToInt64(bytes, index);
        }

        public static ushort ToUInt16(byte[] bytes)
        {
            return ByteConverter.ToUInt16(bytes);
        }

        public static ushort ToUInt16(byte[] bytes, int index)
        {
            return ByteConverter.ToUInt16(bytes, index);
        }

        public static uint ToUInt32(byte[] bytes)
        {
            return ByteConverter.ToUInt32(bytes);
        }

        public static uint ToUInt32(byte[] bytes, int index)
        {
            return ByteConverter.ToUInt32(bytes, index);
        }

        public static ulong ToUInt64(byte[] bytes)
        {
            return ByteConverter.ToUInt64(bytes);
        }

        public static ulong ToUInt64(byte[] bytes, int index)
        {
            return ByteConverter.ToUInt64(bytes, index);
        }

        /// <summary>
        /// Combines two 32-bit halves, named high and low, into one 64-bit value, and the combining
        /// itself is done by ByteConverter.
        /// </summary>
        public static ulong ToUInt64(uint high, uint low)
        {
            return ByteConverter.ToUInt64(high, low);
        }

        /// <summary>
        /// Passes an empty separator, so the hex digits of successive bytes are joined with nothing
        /// between them.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            return HexString.ToHex(bytes, "");
        }

        /// <summary>
        /// Uses the same empty separator as ToHexString, so the two methods pair up for hex text
        /// written without separators.
        /// </summary>
        public static byte[] ParseHexString(string hex)
        {
            return HexString.ToBytes(hex, "");
        }

        /// <summary>
        /// Replace field in the given value with another value.
        /// </summary>
        /// <param name="value">The initial value.</param>
        /// <param name="field">The new field value.</param>
        /// <param name="mask">The mask specifying which bits should be replaced.</param>
        /// <returns>The srcvalue with the field updated.</returns>
        public static UInt32 ApplyField(UInt32 value, UInt32 field, UInt32 mask)
        {
            return ByteConverter.ApplyField(value, field, mask);
        }

        /// <summary>
        /// Does the same field replacement as the mask overload above, but the bits are given as a
        /// bit offset and a bit length instead of a mask.
        /// </summary>
        public static UInt32 ApplyField(UInt32 value, UInt32 field, UInt32 offset, UInt32 length)
        {
            return ByteConverter.ApplyField(value, field, offset, length);
        }

        /// <summary>
        /// Reads back the bits selected by mask, the read-side partner of ApplyField. The
        /// offset-and-length overload below mirrors the second ApplyField form.
        /// </summary>
        public static UInt32 ExtractField(UInt32 value, UInt32 mask)
        {
            return ByteConverter.ExtractField(value, mask);
        }

        public static UInt32 ExtractField(UInt32 value, UInt32 offset, UInt32 length)
        {
            return ByteConverter.ExtractField(value, offset, length);
        }
    }
}
