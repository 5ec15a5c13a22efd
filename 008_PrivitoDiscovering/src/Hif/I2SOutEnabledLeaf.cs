/*
 * Reads the one-byte I2S output enable flag.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class I2SOutEnabledLeaf : Leaf
    {
        public I2SOutEnabledLeaf()
            : base(LeafAddresses.I2SOutEnabled, 1)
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
