/*
 * Reads the one-byte chip sub-code of the product type and returns Data[0] raw after CheckIsValid.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SubProductTypeLeaf : Leaf
    {
        public SubProductTypeLeaf()
            : base(LeafAddresses.SubProductType, 1)
        { }

        public byte ChipSubCode
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
