/*
 * Reads the one-byte HDMI input HDCP authentication status. It returns Data[0] raw, after
 * CheckIsValid, with no decoding and no constructor for writing a value.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class HdmiInHdcp1422AuthenticationStatusLeaf : Leaf
    {
        public HdmiInHdcp1422AuthenticationStatusLeaf()
            : base(LeafAddresses.HdmiInHdcp1422AuthenticationStatus, 1)
        { }

        public Byte Status
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
