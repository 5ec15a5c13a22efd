/*
 * Reads the four-byte count of packets sent in single mode.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistTxSingleModeSentPacketCounterLeaf : Leaf
    {
        public BistTxSingleModeSentPacketCounterLeaf() : base(LeafAddresses.BistTxSingleModeSentPacketCounter, 4) { }

        public uint NumberOfPackets
        {
            get
            {
                CheckIsValid();
                // Uses ByteConverter rather than the big-endian ByteUtils helper the other
                // counters use, so byte order follows ByteConverter.
                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
