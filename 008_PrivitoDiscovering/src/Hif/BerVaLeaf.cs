/*
 * Reads the four-byte leaf as a big-endian unsigned 32-bit exponent of the bit error rate.
 */
using Privito.Communication.Utils;
using Privito.Leaves;
using System;

namespace Privito.Discovering.Hif
{
    public class BerVaLeaf : Leaf
    {
        public BerVaLeaf() : base(LeafAddresses.BerVa, 4) {}
        public UInt32 ExponentOfBER
        {
            get
            {
                CheckIsValid();
                // Big-endian, so bytes 00 00 01 02 give 258.
                return ByteUtils.Deserialize_u32_be(Data);
            }
        }
    }
}
