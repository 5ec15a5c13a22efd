/*
 * Reads a single byte from the hot-plug leaf and offers it both as the raw byte and as a flag.
 */
using System;
using Privito.Leaves;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
    public class HpdLeaf : Leaf
    {
        public HpdLeaf()
            : base(LeafAddresses.Hpd, 1)
        {
        }

        public byte Hpd
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Convert.ToBoolean gives true for any nonzero byte, so a value of 2 also reads as
                // enabled.
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
