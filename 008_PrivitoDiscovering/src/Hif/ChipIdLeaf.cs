/*
 * Validates the six-byte chip ID leaf and passes its raw bytes unchanged to a new ChipIdentity.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ChipIdLeaf : Leaf
    {
        public ChipIdLeaf() : base(LeafAddresses.ChipId, 6) { }
        public ChipIdentity ChipId
        {
            get
            {
                CheckIsValid();
                return new ChipIdentity(Data);
            }
        }
    }
}
