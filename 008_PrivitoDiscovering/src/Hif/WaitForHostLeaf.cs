/*
 * Two one-byte leaves at different addresses, WaitForHost and WaitForHostStatus, decoded the same
 * way: after CheckIsValid, any nonzero first byte gives true.
 */
using System;

using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class WaitForHostLeaf : Leaf
    {
        public WaitForHostLeaf() : base(LeafAddresses.WaitForHost, 1) { }
        public bool IsWaitForHost
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }

    public class WaitForHostStatusLeaf : Leaf
    {
        public WaitForHostStatusLeaf() : base(LeafAddresses.WaitForHostStatus, 1) { }
        public bool IsWaitForHost
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
