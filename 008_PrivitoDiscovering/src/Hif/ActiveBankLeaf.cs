/*
 * Reads the active bank number from the leaf's single data byte.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ActiveBankLeaf : Leaf
    {
        public byte ActiveBank => Data[0];

        public ActiveBankLeaf() : base(LeafAddresses.ActiveBank, 1) { }
    }
}
