/*
 * Binds the shared LVDS clock decoder to the LvdsClock0 address.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsClock0Leaf : LvdsClockLeaf
    {
        public LvdsClock0Leaf()
            : base(LeafAddresses.LvdsClock0)
        {
        }
    }
}
