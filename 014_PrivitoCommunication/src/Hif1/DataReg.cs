/*
 * Converts between a 32-bit register value and its bytes in big-endian order: [0x12, 0x34] becomes
 * 0x12340000, and GetData(2) returns [0x12, 0x34] again.
 */
namespace Privito.Communication.Hif1
{
    using System;

    public class DataReg
    {
        public DataReg(uint value) { Value = value; }

        public DataReg(byte[] data) : this(GetValue(data)) { }

        public uint Value { get; private set; }

        public byte[] GetData(int length)
        {
            var data = new byte[length];
            for (var i = 0; i < length; i++)
            {
                data[i] = (byte)((Value >> 24 - i * 8) & 0xff);
            }

            return data;
        }

        private static uint GetValue(byte[] buffer)
        {
            uint value = 0;
            // Only the first four bytes count; a shorter buffer leaves the low bytes zero.
            var length = Math.Min(buffer.Length, sizeof(uint));
            for (var i = 0; i < length; i++)
            {
                value |= (uint)buffer[i] << 24 - i * 8;
            }

            return value;
        }
    }
}
