/*
 * Reads the two-byte chip subsystem ID as an unsigned 16-bit value in ByteConverter's byte order.
 */
using Privito.Communication.Utils;
using Privito.Leaves;
using Privito.Common.Bytes;

namespace Privito.Discovering.Hif
{
    public class ChipSubsystemIdLeaf : Leaf
    {
        public ChipSubsystemIdLeaf() : base(LeafAddresses.ChipSubsystemId, 2) { }
        public ushort SubsystemId
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt16(Data);
            }
        }
    }
}
