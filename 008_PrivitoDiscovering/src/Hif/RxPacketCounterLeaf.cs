/*
 * Holds 32-bit big-endian counters indexed by packet type. The packet-type constructor shrinks the
 * leaf to one counter preset with that type's reset value. ParseData splits Data into counters,
 * and the GetPacketsCount overloads pick one counter or sum them.
 */
using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RxPacketCounterLeaf : Leaf
    {
        public RxPacketCounterLeaf() : base((LeafAddress)LeafAddresses.RxPacketCounter, 128)
        {
            Data = new byte[Size];
        }

        public RxPacketCounterLeaf(PType packetType)
            : base((LeafAddress)LeafAddresses.RxPacketCounter, (ushort)RxPacketCounterLeaf.COUNTER_SIZE)
        {
            Data = new byte[Size];
            ByteUtils.Serialize_u32_be(packetType.GetResetValue(), Data);
        }

        public uint GetPacketsCount(PType packetType)
        {
            var data = ParseData();
            // For PType.Unknown, returns the sum of counters 2 to 9 cast to uint; otherwise
            // returns the counter at the type's numeric index.
            return packetType == PType.Unknown ? (uint)data.Skip(2).Take(8).ToArray().Sum(x => (long) x) : data[(int)packetType];
        }

        public ulong GetPacketsCount()
        {
            var data = ParseData();
            return Convert.ToUInt64(data.Sum(x => (long) x));
        }

        protected static int COUNTER_SIZE
        {
            get { return sizeof(UInt32); }
        }

        protected uint[] ParseData()
        {
            // Always 32 slots: 128 bytes fill every slot, while a 4-byte Data fills only slot 0
            // and leaves the rest zero.
            var result = new uint[32];

            for (var i = 0; i < Data.Length / COUNTER_SIZE; i++)
            {
                var counterData = new byte[COUNTER_SIZE];
                Array.ConstrainedCopy(Data, i * COUNTER_SIZE, counterData, 0, COUNTER_SIZE);
                result[i] = ByteUtils.Deserialize_u32_be(counterData);
            }

            return result;
        }
    }
}
