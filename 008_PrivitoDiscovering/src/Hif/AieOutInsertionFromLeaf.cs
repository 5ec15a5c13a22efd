/*
 * Carries the Aie output insertion source as one byte. The constructor serializes an
 * AieInsertionSource into Data, and Mode checks validity before decoding Data[0] with
 * AieInsertionSourceExtensions.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieOutInsertionFromLeaf : Leaf
    {
        public AieOutInsertionFromLeaf()
            : base(LeafAddresses.AieOutInsertionFrom, 1)
        { }

        public AieOutInsertionFromLeaf(AieInsertionSource mode)
            : base(LeafAddresses.AieOutInsertionFrom, 1)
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
