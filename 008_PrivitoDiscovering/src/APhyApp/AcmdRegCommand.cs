/*
 * Shared base for reading and writing ACMD registers. Requests and replies use one layout: a
 * count, an address, then the register values, each as a 32-bit field. The static Serialize
 * methods build this layout, and the getters decode it from Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public abstract class AcmdRegCommand : APhyAppCommand
    {
        /// <summary>
        /// The default size of 12 fits a count, an address and one value.
        /// </summary>
        public AcmdRegCommand(HostCmdEnum code)
            : base(code, 12) { }

        public AcmdRegCommand(HostCmdEnum code, UInt16 size)
            : base(code, size) { }

        public UInt16 Address
        {
            get
            {
                CheckIsValid();
                // The address is read as a 32-bit field at offset 4 and cut to its low 16 bits.
                return (UInt16)ByteConverter.ToUInt32(Data, 4);
            }
        }

        public IEnumerable<UInt32> Values
        {
            get
            {
                CheckIsValid();
                // Because this is an iterator, CheckIsValid and the reads run only when
                // enumeration starts, not when the property is fetched. Values begin after the
                // 8-byte header, and Count, read from offset 0, sets how many are read: a count of
                // 3 reads offsets 8, 12 and 16.
                var data = Data.Skip(8).ToArray();
                for (var i = 0; i < Count; i++)
                {
                    yield return ByteConverter.ToUInt32(data, i * 4);
                }
            }
        }

        public UInt32 Count
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }

        public static byte[] SerializeReadData(UInt16 address, UInt16 count = 1)
        {
            var data = new List<byte>();
            data.AddRange(ByteConverter.GetBytes((uint)count));
            data.AddRange(ByteConverter.GetBytes((uint)address));
            return data.ToArray();
        }

        /// <summary>
        /// Always writes a count of 1, followed by the full 32-bit address and the single value.
        /// </summary>
        public static byte[] SerializeWriteData(UInt32 address, UInt32 value)
        {
            var data = new List<byte>();
            data.AddRange(ByteConverter.GetBytes((uint)1));
            data.AddRange(ByteConverter.GetBytes(address));
            data.AddRange(ByteConverter.GetBytes(value));
            return data.ToArray();
        }

        public static byte[] SerializeData(UInt16 address, UInt32[] values)
        {
            var data = new List<byte>();
            data.AddRange(ByteConverter.GetBytes((uint)values.Count()));
            data.AddRange(ByteConverter.GetBytes((uint)address));
            foreach (var value in values)
            {
                data.AddRange(ByteConverter.GetBytes(value));
            }
            return data.ToArray();
        }
    }
}
