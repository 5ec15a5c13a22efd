/*
 * Reads a one-byte leaf at the EDID selection address and reports its first byte as a flag, where
 * any nonzero value means enabled.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class EdidSelectionLeaf : Leaf
    {
        public EdidSelectionLeaf()
            : base(LeafAddresses.EdidSelection, 1)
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
