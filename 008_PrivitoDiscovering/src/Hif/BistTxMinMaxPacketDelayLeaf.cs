/*
 * Reads or builds the BIST transmit packet delay range as two 16-bit values, minimum then maximum.
 * The built form puts an optional instance byte in front.
 */
using System;
using Privito.Common.Bytes;
using Privito.Leaves;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class BistTxMinMaxPacketDelayLeaf : Leaf
    {
        public BistTxMinMaxPacketDelayLeaf() : base(LeafAddresses.BistTxPacketDelayMinMax, 4) { }

        public BistTxMinMaxPacketDelayLeaf(ushort min, ushort max, Nullable<byte> instance) : base(LeafAddresses.BistTxPacketDelayMinMax, 4)
        {
            var data = new List<byte>();
            if (instance != null)
                data.Add((byte)instance);
            // Both values go through ByteConverter, the same converter the getters use, so byte
            // order matches between building and reading.
            data.AddRange(ByteConverter.GetBytes(min));
            data.AddRange(ByteConverter.GetBytes(max));
            Data = data.ToArray();
        }

        /// <summary>
        /// The getters read the minimum at offset 0 and the maximum at offset 2, the layout built
        /// when no instance byte is added.
        /// </summary>
        public ushort MinPacketDelay
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt16(Data);
            }
        }

        public ushort MaxPacketDelay
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt16(Data, 2);
            }
        }
    }
}
