/*
 * Reads the fiber retransmission rate as a 32-bit integer from the first four bytes, decoded by
 * ByteConverter after the validity check.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RetRateFiberLeaf : Leaf
    {
        public RetRateFiberLeaf()
            : base(LeafAddresses.RetransmissionRateFiber)
        {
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
