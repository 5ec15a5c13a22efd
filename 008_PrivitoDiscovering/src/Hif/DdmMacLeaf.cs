/*
 * Reads the six-byte DDM MAC leaf and, after validation, wraps all of its data bytes in a
 * MacAddress.
 */
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class DdmMacLeaf : Leaf
    {
        public DdmMacLeaf()
            : base(LeafAddresses.DdmMac, 6)
        {
        }

        public MacAddress MacAddress
        {
            get
            {
                CheckIsValid();
                return new MacAddress(Data);
            }
        }
    }
}
