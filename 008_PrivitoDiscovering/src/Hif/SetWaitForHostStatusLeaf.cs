/*
 * Writes the flag as one byte, 1 for true and 0 for false, into the WaitForHostDone leaf.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SetWaitForHostStatusLeaf : Leaf
    {
        public SetWaitForHostStatusLeaf(bool value)
            : base((LeafAddress)LeafAddresses.WaitForHostDone, 1)
        {
            Data = new byte[Size];
            Data[0] = Convert.ToByte(value);
        }
    }
}
