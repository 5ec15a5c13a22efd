/*
 * Reads the one-byte I2S input enable flag.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class I2SInEnabledLeaf : Leaf
    {
        public I2SInEnabledLeaf()
            : base(LeafAddresses.I2SInEnabled, 1)
        {
        }

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Convert.ToBoolean treats any nonzero byte as true, not only 1.
                var enabled = Convert.ToBoolean(Data[0]);
                return enabled;
            }
        }
    }
}
