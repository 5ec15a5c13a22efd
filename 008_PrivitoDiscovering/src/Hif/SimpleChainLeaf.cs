/*
 * Tells whether the chip is a simple daisy-chain device: true only when the leaf is valid and
 * Data[0] is exactly 1. An invalid leaf yields false without throwing or reading Data.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SimpleChainLeaf : Leaf
    {
        public SimpleChainLeaf()
            : base(LeafAddresses.SimpleDaisyChain, 1)
        { }

        public bool IsSimpleDaisyChainDevice
        {
            get
            {
                return IsValid && Data[0] == 1;
            }
        }
    }
}
