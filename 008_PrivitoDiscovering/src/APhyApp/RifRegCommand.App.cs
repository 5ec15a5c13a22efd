/*
 * Register-access command whose Parameter is a 32-bit count followed by 12-byte register records.
 * Each record holds the address, a zero word and the value, each written as 32 bits by
 * ByteConverter. Single-register Init writes a count of 1. The array overload writes the array
 * length and value 0 for every address, so three addresses give 4 + 3 × 12 = 40 bytes.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class RifRegCommand : APhyAppCommand
    {
        public RifRegCommand(Communication.APhy.HostCmdEnum code, ushort size) : base(code, size)
        {
        }

        public void Init(uint address)
        {
            Parameter = SerializeData(address);
        }

        public void Init(uint address, uint value)
        {
            Parameter = SerializeData(address, value);
        }

        /// <summary>
        /// Uses value 0, giving the same 16-byte layout as the address-and-value form.
        /// </summary>
        public static byte[] SerializeData(uint address)
        {
            return SerializeData(address, 0);
        }

        public static byte[] SerializeData(uint address, uint value)
        {
            List<byte> parameters = new List<byte>();
            parameters.AddRange(ByteConverter.GetBytes((uint)1));
            parameters.AddRange(SerializeRegisterData(address, value));
            return parameters.ToArray();
        }

        public static byte[] SerializeRegisterData(uint address, uint value)
        {
            List<byte> parameters = new List<byte>();
            parameters.AddRange(ByteConverter.GetBytes((uint)address));
            // The middle word of every record is always written as 0.
            parameters.AddRange(ByteConverter.GetBytes((uint)0));
            parameters.AddRange(ByteConverter.GetBytes((uint)value));
            return parameters.ToArray();
        }

        public static byte[] SerializeData(uint[] addresses)
        {
            List<byte> parameters = new List<byte>();
            parameters.AddRange(ByteConverter.GetBytes((uint)addresses.Length));

            foreach (uint address in addresses)
            {
                parameters.AddRange(SerializeRegisterData(address, 0));
            }
            return parameters.ToArray();
        }
    }
}
