/*
 * Reads raw test bus capture data as a dynamically sized leaf with no decoding, so callers
 * interpret Data themselves.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class TbaReadDataLeaf : Leaf
    {
        public TbaReadDataLeaf() 
            : base(LeafAddresses.TbaReadData, 440) 
        {
        }

        protected override bool IsDynamicSize
        {
            get
            {
                return true;
            }
        }
    }
}
