/*
 * Binds the shared lane-mode decoder to the Lvds1ActiveLanes address.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsActiveLanes1Leaf : LvdsActiveLanesLeaf
    {
        public LvdsActiveLanes1Leaf()
            : base(LeafAddresses.Lvds1ActiveLanes)
        {
        }
    }
}
