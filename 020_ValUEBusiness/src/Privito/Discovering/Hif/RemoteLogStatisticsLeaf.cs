using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    /// <summary>
    /// Remote log counters, read with GetP: seven big-endian 32-bit counters in the order of the
    /// properties below. The one-byte parameter chooses the statistics set (0 for the remote log).
    /// </summary>
    public class RemoteLogStatisticsLeaf : Leaf
    {
        public RemoteLogStatisticsLeaf() : base(LeafAddresses.RemoteLogStatistics, 28)
        {
        }

        public void Init(byte set)
        {
            Parameter = new byte[] { set };
        }

        public uint RxBuffers => Read(0);

        public uint RxBufferRingOverrun => Read(1);

        public uint RxPackets => Read(2);

        public uint TxBuffers => Read(3);

        public uint TxRingFull => Read(4);

        public uint TxPackets => Read(5);

        public uint TxAllErrorsReceived => Read(6);

        private uint Read(int index)
        {
            CheckIsValid();
            return ByteConverter.ToUInt32(Data, index * 4);
        }
    }
}
