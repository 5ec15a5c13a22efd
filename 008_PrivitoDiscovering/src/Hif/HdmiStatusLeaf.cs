/*
 * Exposes the first data byte of the HDMI status leaf as an HdmiStatus value, after checking the
 * leaf is valid.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class HdmiStatusLeaf : Leaf
    {
        public HdmiStatusLeaf()
            : base(LeafAddresses.HdmiStatus, 1)
        {
        }

        public HdmiStatus Status
        {
            get
            {
                CheckIsValid();
                return (HdmiStatus)Data[0];
            }
        }
    }
}
