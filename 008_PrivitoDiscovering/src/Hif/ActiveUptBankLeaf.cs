/*
 * Reads the active UPT bank number from the leaf's one data byte.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ActiveUptBankLeaf : Leaf
    {
        public byte ActiveBank => Data[0];

        public ActiveUptBankLeaf() : base(LeafAddresses.ActiveUptBank, 1) { }
    }
}
