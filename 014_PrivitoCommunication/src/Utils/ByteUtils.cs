using System;

namespace Privito.Communication.Utils
{
    /// <summary>
    /// Byte order helpers for wire fields.
    /// </summary>
    public static class ByteUtils
    {
        /// <summary>
        /// Reads the first four bytes as a big-endian value.
        /// </summary>
        public static uint Deserialize_u32_be(this byte[] data)
        {
            return Packer.GetUInt32(data, 0);
        }

        /// <summary>
        /// Writes the value big-endian into the first four bytes of data.
        /// </summary>
        public static void Serialize_u32_be(uint value, byte[] data)
        {
            Packer.PutUInt32(value, data, 0);
        }

        /// <summary>
        /// Writes the value little-endian into the first four bytes of data.
        /// </summary>
        public static void Serialize_u32_le(uint value, byte[] data)
        {
            Packer.PutUInt32LE(value, data, 0);
        }

        /// <summary>
        /// Swaps the two bytes, e.g. 0x1234 becomes 0x3412.
        /// </summary>
        public static ushort ConvertEndianness(ushort value)
        {
            return (ushort)((value >> 8) | (value << 8));
        }

        /// <summary>
        /// The first length bytes; the array itself when it is not longer.
        /// </summary>
        public static byte[] Truncate(this byte[] data, int length)
        {
            if (data.Length <= length)
            {
                return data;
            }

            var result = new byte[length];
            Array.Copy(data, result, length);
            return result;
        }
    }
}
