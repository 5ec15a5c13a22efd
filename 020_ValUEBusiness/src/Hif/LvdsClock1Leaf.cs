/*
 * Binds the shared LVDS clock decoder to the LvdsClock1 address.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsClock1Leaf : LvdsClockLeaf
    {
        public LvdsClock1Leaf()
            : base(LeafAddresses.LvdsClock1)
        {
        }
    }
}
