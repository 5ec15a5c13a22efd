/*
 * Reads the one-byte LVDS enabled leaf and reports its first byte as a flag, where any nonzero
 * value means enabled.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsLeaf : Leaf
    {
        public LvdsLeaf()
            : base(LeafAddresses.LvdsEnabled, 1)
        {
        }

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();

                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
