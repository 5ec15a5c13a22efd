/*
 * Reads a two-byte temperature and keeps only the low 12 bits, so the result always lies in 0 to
 * 4095. Example: 0xF123 becomes 0x123, which is 291.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class TemperatureSensingLeaf : Leaf
    {
        public TemperatureSensingLeaf()
            : base(LeafAddresses.TemperatureSensing, 2)
        { }

        public short Temperature
        {
            get
            {
                CheckIsValid();

                int mask = 0xFFF;
                return (short)(ByteConverter.ToInt16(Data, 0) & mask);
            }
        }
    }
}
