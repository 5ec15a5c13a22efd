/*
 * Carries one 4-byte lost-packet count. The uint constructor encodes a value into Data with
 * ByteConverter, and Count decodes it back the same way after validation.
 */
using System.Text;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RxLostPacketCounterLeaf : Leaf
    {
        public RxLostPacketCounterLeaf()
            : base((LeafAddress)LeafAddresses.RxLostPacketCounter, 4)
        {
        }

        public RxLostPacketCounterLeaf(uint val)
            : base((LeafAddress)LeafAddresses.RxLostPacketCounter, 4)
        {
            Data = ByteConverter.GetBytes(val);
        }

        public uint Count
        {
            get
            {
                CheckIsValid();

                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
