/*
 * Reads the one-byte HDBaseT enable flag.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class HDBaseTEnableLeaf : Leaf
    {
        public HDBaseTEnableLeaf()
            : base(LeafAddresses.HdbtEnabled, 1)
        {
        }

        public bool IsEnable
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
