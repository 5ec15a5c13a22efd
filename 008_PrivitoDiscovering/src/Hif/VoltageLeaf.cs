/*
 * Exposes the raw, unscaled first byte of the voltage leaf after the validity check.
 */
using Privito.Leaves;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
    public class VoltageLeaf : Leaf
    {
        public VoltageLeaf()
            : base(LeafAddresses.Voltage, 1)
        {
        }

        public byte Voltage
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }
}
