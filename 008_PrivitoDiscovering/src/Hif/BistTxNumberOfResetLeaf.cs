/*
 * Reads or builds the one-byte BIST transmit reset count leaf. When an instance is given, the
 * constructor writes it as a leading byte before the value.
 */
using Privito.Leaves;
using System;

namespace Privito.Discovering.Hif
{
    public class BistTxNumberOfResetLeaf : Leaf
    {
        public BistTxNumberOfResetLeaf() : base(LeafAddresses.BistTxNumberOfReset, 1) { }

        public BistTxNumberOfResetLeaf(byte value, Nullable<byte> instance) : base(LeafAddresses.BistTxNumberOfReset, 1)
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
