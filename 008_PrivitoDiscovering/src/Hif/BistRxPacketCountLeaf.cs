/*
 * Decodes the four-byte BIST received packet count as a big-endian unsigned 32-bit value.
 */
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistRxPacketCountLeaf : Leaf
    {
        public BistRxPacketCountLeaf() : base(LeafAddresses.BistRxPacketCount, 4) { }

        public uint PacketsCount
        {
            get
            {
                CheckIsValid();
                // For example, 00 01 00 00 gives 65536.
                return ByteUtils.Deserialize_u32_be(Data);
            }
        }
    }
}
