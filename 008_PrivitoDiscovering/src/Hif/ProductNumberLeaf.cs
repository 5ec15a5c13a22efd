/*
 * Exposes only the fourth byte of the product number reply, Data[3], as the chip code, after the
 * validity check.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ProductNumberLeaf : Leaf
    {
        public ProductNumberLeaf()
            : base((LeafAddress)LeafAddresses.ProductNumber)
        {
        }

        protected override bool IsFirmwareSpecific
        {
            get { return true; }
        }

        public byte ChipCode
        {
            get
            {
                CheckIsValid();

                return Data[3];
            }
        }
    }
}
