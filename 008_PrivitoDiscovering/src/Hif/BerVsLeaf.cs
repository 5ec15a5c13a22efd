/*
 * Wraps the five raw bytes of the BerVs leaf into a BerStatus.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BerVsLeaf : Leaf
    {
        public BerVsLeaf() : base(LeafAddresses.BerVs, 5) { }

        public BerStatus Status
        {
            get
            {
                // Unlike most leaves here, an invalid leaf returns the default BerStatus instead
                // of throwing.
                if (IsValid)
                    return new BerStatus(Data[0], Data[1], Data[2], Data[3], Data[4]);
                return default;
            }
        }
    }
}
