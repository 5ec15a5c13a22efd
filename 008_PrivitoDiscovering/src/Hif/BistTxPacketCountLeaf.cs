/*
 * Decodes the four-byte BIST transmitted packet count as a big-endian unsigned 32-bit value.
 */
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistTxPacketCountLeaf : Leaf
    {
        public BistTxPacketCountLeaf() : base(LeafAddresses.BistTxPacketCount, 4) { }

        public uint Count
        {
            get
            {
                CheckIsValid();
                // For example, 00 00 01 00 gives 256.
                return ByteUtils.Deserialize_u32_be(Data);
            }
        }
    }
}
