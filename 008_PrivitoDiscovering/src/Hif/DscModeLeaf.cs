/*
 * Reads the one-byte DSC working mode.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class DscModeLeaf : Leaf
    {
        public DscModeLeaf()
            : base(LeafAddresses.DscMode, 1)
        {
        }

        public DscWorkingMode Mode
        {
            get
            {
                CheckIsValid();
                // Values 0x00 to 0x05 map to the six modes in order. Any other value throws
                // ArgumentException; for example, 0x06 gives "Not supported DSC working mode:
                // 0x06".
                switch (Data[0])
                {
                    case 0x00: return DscWorkingMode.Disabled;
                    case 0x01: return DscWorkingMode.ExtenderCrEnabled;
                    case 0x02: return DscWorkingMode.Matrix;
                    case 0x03: return DscWorkingMode.MatrixWithControl;
                    case 0x04: return DscWorkingMode.Force;
                    case 0x05: return DscWorkingMode.Customer;
                    default: throw new ArgumentException(string.Format("Not supported DSC working mode: 0x{0:X2}", Data[0]));
                }
            }
        }
    }
}
