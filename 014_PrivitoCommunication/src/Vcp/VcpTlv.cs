using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// One type-length-value item of a VCP frame: type (2 bytes), length (2 bytes, counting the
    /// type and length fields too) and value, big-endian. See VcpFrame for the whole layout.
    /// </summary>
    public class VcpTlv
    {
        public const int HeaderLength = 4;

        public VcpTlv(ushort type, byte[] value)
        {
            Type = type;
            Value = value ?? Array.Empty<byte>();
        }

        /// <summary>
        /// Reads the first item of the bytes; anything after its length is not part of it.
        /// </summary>
        public VcpTlv(byte[] bytes)
        {
            var length = GetLength(bytes, 0);
            if (length < HeaderLength || length > bytes.Length)
            {
                throw new VcpParseException($"Invalid TLV length {length} in {bytes.Length} bytes.", bytes);
            }

            Type = ByteConverter.ToUInt16(bytes, 0);
            Value = bytes.Skip(HeaderLength).Take(length - HeaderLength).ToArray();
        }

        public ushort Type { get; }

        public byte[] Value { get; }

        public int Length => HeaderLength + Value.Length;

        public byte[] Bytes => ByteConverter.GetBytes(Type).Concat(ByteConverter.GetBytes((ushort)Length)).Concat(Value).ToArray();

        /// <summary>
        /// The items that follow one another in the bytes, e.g. the TLVs of a frame.
        /// </summary>
        public static VcpTlv[] Split(byte[] bytes)
        {
            var items = new List<VcpTlv>();
            for (var offset = 0; offset < bytes.Length; offset += items.Last().Length)
            {
                items.Add(new VcpTlv(bytes.Skip(offset).ToArray()));
            }

            return items.ToArray();
        }

        internal static int GetLength(byte[] bytes, int offset)
        {
            return bytes.Length - offset < HeaderLength ? -1 : ByteConverter.ToUInt16(bytes, offset + 2);
        }
    }
}
