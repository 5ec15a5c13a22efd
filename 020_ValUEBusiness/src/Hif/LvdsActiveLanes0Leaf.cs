/*
 * Binds the shared lane-mode decoder to the Lvds0ActiveLanes address.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsActiveLanes0Leaf : LvdsActiveLanesLeaf
    {
        public LvdsActiveLanes0Leaf()
            : base(LeafAddresses.Lvds0ActiveLanes)
        {
        }
    }
}
