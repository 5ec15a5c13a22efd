/*
 * Reads the HDMI status entity by setting an EntityIdLeaf for it and then getting a one-byte
 * HdmiStatusEntityLeaf.
 */
using System.Linq;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class HdmiStatusEntityTransaction : LeafTransaction
    {
        public HdmiStatusEntityTransaction()
        {
            Set(new EntityIdLeaf(HdcdEntityId.HdmiStatus));
            Get<HdmiStatusEntityLeaf>();
        }

        public HdmiStatus Status => Leaves.OfType<HdmiStatusEntityLeaf>().Single().Status;
    }

    public class HdmiStatusEntityLeaf : Leaf
    {
        public HdmiStatusEntityLeaf()
            : base(LeafAddresses.EntityData, 1)
        {
        }

        public HdmiStatus Status
        {
            get
            {
                CheckIsValid();
                // The byte is cast directly with no range check, so an unlisted value becomes an
                // unnamed HdmiStatus value.
                return (HdmiStatus)Data[0];
            }
        }
    }
}
