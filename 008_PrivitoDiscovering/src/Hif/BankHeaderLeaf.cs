/*
 * Requests a bank header leaf of up to 255 bytes, sending the bank number as a one-byte request
 * parameter.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BankHeaderLeaf : Leaf
    {
        public BankHeaderLeaf() : base(LeafAddresses.BankHeader, 255) { }

        public BankHeaderLeaf(byte bank) : base(LeafAddresses.BankHeader, 255)
        {
            Init(bank);
        }

        protected override bool IsDynamicSize => true;

        public void Init(byte bank)
        {
            // Init replaces the parameter outright, so calling it again retargets the same
            // instance to another bank.
            Parameter = new byte[1] { bank };
        }
    }
}
