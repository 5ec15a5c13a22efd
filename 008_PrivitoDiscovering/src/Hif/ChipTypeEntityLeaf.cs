/*
 * Reads the chip-type entity by setting an EntityIdLeaf for it and then getting a
 * ChipTypeEntityLeaf, whose chip type comes from the fourth data byte.
 */
using System.Linq;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class ChipTypeEntityTransaction : LeafTransaction
    {
        public ChipTypeEntityTransaction()
        {
            Set(new EntityIdLeaf(HdcdEntityId.ChipType));
            Get<ChipTypeEntityLeaf>();
        }

        public ChipType ChipType => Leaves.OfType<ChipTypeEntityLeaf>().Single().ChipType;
    }

    public class ChipTypeEntityLeaf : Leaf
    {
        public ChipTypeEntityLeaf()
            : base(LeafAddresses.EntityData)
        {
        }

        public ChipType ChipType
        {
            get
            {
                CheckIsValid();
                // Only Data[3] is used and the first three bytes are ignored, so Data with fewer
                // than four bytes throws on the index.
                return ProductCodes.ParseChip(Data[3]);
            }
        }
    }
}
