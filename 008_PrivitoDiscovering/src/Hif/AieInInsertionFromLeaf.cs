/*
 * Carries the Aie input insertion source as one byte. The constructor serializes an
 * AieInsertionSource into Data, and Mode runs CheckIsValid before decoding Data[0] with the
 * matching Deserialize.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieInInsertionFromLeaf : Leaf
    {
        public AieInInsertionFromLeaf()
            : base(LeafAddresses.AieInInsertionFrom, 1)
        { }

        public AieInInsertionFromLeaf(AieInsertionSource mode)
            : base(LeafAddresses.AieInInsertionFrom, 1)
        {
            Data = new byte[] { AieInsertionSourceExtensions.Serialize(mode) };
        }

        public AieInsertionSource Mode
        {
            get
            {
                CheckIsValid();

                return AieInsertionSourceExtensions.Deserialize(Data[0]);
            }
        }
    }
}
