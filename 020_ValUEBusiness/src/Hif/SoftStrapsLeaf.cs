/*
 * Reads the soft straps leaf and exposes one strap, taken from bit 6 (mask 0x40) of the second
 * data byte, where nonzero means enabled.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class SoftStrapsLeaf : Leaf
    {
        public SoftStrapsLeaf()
            : base(LeafAddresses.SoftStraps)
        {
        }

        public bool IsEdidDefaultSourceStrapPinEnabled
        {
            get
            {
                this.CheckIsValid();

                return Convert.ToBoolean(this.Data[1] & 0x40);
            }
        }
    }
}
