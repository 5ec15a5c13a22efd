/*
 * Reads the one-byte count of chips in the unit and returns Data[0] after CheckIsValid.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UnitChipsCountLeaf : Leaf
    {
        public UnitChipsCountLeaf()
            : base(LeafAddresses.UnitChipsCount, 1)
        { }

        public byte ChipsCount
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
