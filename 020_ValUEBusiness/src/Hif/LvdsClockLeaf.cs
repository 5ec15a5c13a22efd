/*
 * Reads a one-byte LVDS clock leaf and returns the raw byte as an int from 0 to 255, unscaled; the
 * subclasses give the address.
 */
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class LvdsClockLeaf : Leaf
    {
        public LvdsClockLeaf(LeafAddress adress)
            : base(adress, 1)
        {
        }

        public int Clock
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
