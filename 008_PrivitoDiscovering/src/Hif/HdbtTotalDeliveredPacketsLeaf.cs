/*
 * Reads an 8-byte HDBaseT counter pair: the first four bytes hold the received packet count and
 * the next four the error packet count.
 */
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class HdbtTotalDeliveredPacketsLeaf : Leaf
    {
        public HdbtTotalDeliveredPacketsLeaf()
            : base(LeafAddresses.HdbtTotalDeliveredPackets, 8)
        {
        }

        public uint ReceivedPacketsCount
        {
            get
            {
                CheckIsValid();
                var count = Privito.Common.Bytes.ByteConverter.ToUInt32(Data);
                return count;
            }
        }

        public uint ErrorPacketsCount
        {
            get
            {
                CheckIsValid();
                // Offset 4 skips past the received count.
                var count = Privito.Common.Bytes.ByteConverter.ToUInt32(Data, 4);
                return count;
            }
        }
    }
}
