/*
 * One-byte leaf for the current bank: the parameterless constructor is for reading, and the byte
 * constructor prefills Data with the bank number.
 */
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class CurrentBankLeaf : Leaf
    {
        public CurrentBankLeaf()
            : base(LeafAddresses.CurrentBank, 1)
        {
        }

        public CurrentBankLeaf(byte number)
            : base(LeafAddresses.CurrentBank, 1)
        {
            Data = new byte[] { number };
        }

        /// <summary>
        /// This getter does not call CheckIsValid, so empty Data throws on the index.
        /// </summary>
        public byte CurrentBank => Data[0];
    }
}
