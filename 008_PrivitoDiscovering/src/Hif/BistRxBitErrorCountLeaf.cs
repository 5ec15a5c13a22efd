/*
 * Reads the BIST receive bit error count as a big-endian unsigned 32-bit value from a four-byte
 * leaf.
 */
using System;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistRxBitErrorCountLeaf : Leaf
    {
        public BistRxBitErrorCountLeaf() : base(LeafAddresses.BistRxBitErrorCount, 4) { }

        public UInt32 BistRxBitErrorCount
        {
            get
            {
                CheckIsValid();
                // Bytes 00 00 00 0A yield 10.
                return ByteUtils.Deserialize_u32_be(Data);
            }
        }
    }
}
