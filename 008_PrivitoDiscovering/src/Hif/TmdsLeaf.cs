/*
 * Returns the TMDS leaf payload as a 32-bit integer decoded by ByteConverter once the leaf passes
 * its validity check.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class TmdsLeaf : Leaf
    {
        public TmdsLeaf()
            : base(LeafAddresses.Tmds)
        {
        }

        public int Tmds
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToInt32(Data);
            }
        }
    }
}
