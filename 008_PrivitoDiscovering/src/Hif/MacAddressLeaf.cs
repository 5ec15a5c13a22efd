/*
 * Builds a MacAddress from the leaf's data after the validity check, creating a new MacAddress on
 * each read.
 */
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class MacAddressLeaf : Leaf
    {
        public MacAddressLeaf()
            : base(LeafAddresses.MacAddress, 6)
        {
        }

        public MacAddress Mac
        {
            get
            {
                CheckIsValid();
                return new MacAddress(Data);
            }
        }
    }
}
