/*
 * Wraps all of Data in a new VendorId after CheckIsValid. The constructor passes no size, so the
 * base class chooses it.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class VendorIdLeaf : Leaf
    {
        public VendorIdLeaf()
            : base(LeafAddresses.VendorID)
        { }

        public VendorId VendorId
        {
            get
            {
                CheckIsValid();

                return new VendorId(Data);
            }
        }
    }
}
