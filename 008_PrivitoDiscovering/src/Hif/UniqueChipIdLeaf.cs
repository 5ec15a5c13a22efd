/*
 * Reads the six-byte unique chip id. After CheckIsValid it wraps the whole Data array in a new
 * ChipIdentity on every access.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UniqueChipIdLeaf : Leaf
    {
        public UniqueChipIdLeaf()
            : base(LeafAddresses.UniqueChipId, 6)
        { }

        public ChipIdentity ChipId
        {
            get
            {
                CheckIsValid();

                return new ChipIdentity(Data);
            }
        }
    }
}
