/*
 * Reads the 4-byte HDBaseT total token count, converting it to a uint through ByteConverter after
 * validation.
 */
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class HdbtTotalTokensLeaf : Leaf
    {
        public HdbtTotalTokensLeaf()
            : base(LeafAddresses.HdbtTotalTokens, 4)
        {
        }

        public uint TotalTokensCount
        {
            get
            {
                CheckIsValid();
                var count = Privito.Common.Bytes.ByteConverter.ToUInt32(Data);
                return count;
            }
        }
    }
}
