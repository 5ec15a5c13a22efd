/*
 * Returns the leaf's four-byte payload as an unsigned 32-bit value decoded by Deserialize_u32_be
 * after the validity check.
 */
using Privito.Common.Bytes;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PerLeaf : Leaf
    {
        public PerLeaf()
            : base(LeafAddresses.Per, 4)
        {
        }

        public uint PerValue
        {
            get
            {
                CheckIsValid();
                return Data.Deserialize_u32_be();
            }
        }
    }
}
