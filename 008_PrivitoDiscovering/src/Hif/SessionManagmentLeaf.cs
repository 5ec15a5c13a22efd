/*
 * Sends Close (0) or Open (1) as the single Data byte of the leaf at 0x1050D.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SessionManagmentLeaf : Leaf
    {
        public enum Action : byte
        {
            Close = 0,
            Open = 1
        }

        public SessionManagmentLeaf(Action action)
            : base((LeafAddress)0x1050D, 1)
        {
            Data = new byte[] { (byte)action };
        }
    }
}
