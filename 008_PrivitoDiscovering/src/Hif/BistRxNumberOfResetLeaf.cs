/*
 * Reads or builds the one-byte BIST receive reset count leaf. When an instance is given, the
 * constructor writes it as a leading byte ahead of the value.
 */
using Privito.Leaves;
using System;

namespace Privito.Discovering.Hif
{
    public class BistRxNumberOfResetLeaf : Leaf
    {
        public BistRxNumberOfResetLeaf() : base(LeafAddresses.BistRxNumberOfReset, 1) { }

        public BistRxNumberOfResetLeaf(byte value, Nullable<byte> instance) : base(LeafAddresses.BistRxNumberOfReset, 1)
        {
            if (instance == null)
                Data = new[] { value };
            else
            {
                Data = new[] { (byte)instance, value };
            }
        }

        public byte Count
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }
}
