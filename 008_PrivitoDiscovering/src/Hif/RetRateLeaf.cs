/*
 * Reads the retransmission rate as a 32-bit integer; the second constructor prefills Data from a
 * given value, using the same ByteConverter encoding the getter decodes.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RetRateLeaf : Leaf
    {
        public RetRateLeaf()
            : base(LeafAddresses.RetransmissionRate)
        {
        }

        public RetRateLeaf(int val)
            : base(LeafAddresses.RetransmissionRate)
        {
            Data = ByteConverter.GetBytes(val);
        }

        public int RetRate
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToInt32(Data, 0);
            }
        }
    }
}
