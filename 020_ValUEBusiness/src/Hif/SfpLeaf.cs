/*
 * Requests a block from the SFP leaf: Init sets Size to the requested length and passes the page
 * and offset as a two-byte parameter.
 */
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class SfpLeaf : Leaf
    {
        public SfpLeaf() 
            : base(LeafAddresses.FiberSfpLeaf)
        {
        }

        public void Init(SfpPage page, byte offset, ushort length)
        {
            this.Size = length;
            Parameter = new byte[] { (byte)page, offset };
        }
    }
}
