/*
 * Reads the one-byte Ethernet enabled leaf and reports its first byte as a flag, where any nonzero
 * value means enabled.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class EthernetEnabledLeaf : Leaf
    {
        public EthernetEnabledLeaf()
            : base(LeafAddresses.EthernetEnabled, 1)
        {
        }

        public bool Enabled
        {
            get
            {
                CheckIsValid();

                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
