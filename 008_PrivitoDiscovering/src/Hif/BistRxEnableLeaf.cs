/*
 * Reads or builds the BIST receive enable leaf. Its size depends on chip family: Va3xxx carries an
 * instance byte before the enable flag, and other families carry only the flag.
 */
using Privito.Abstractions;
using Privito.Leaves;
using System;

namespace Privito.Discovering.Hif
{
    public class BistRxEnableLeaf : Leaf
    {
        public BistRxEnableLeaf() : base(LeafAddresses.BistRxEnable) { }

        public BistRxEnableLeaf(bool isEnabled, Nullable<byte> instance) : base(LeafAddresses.BistRxEnable)
        {
            if (instance == null)
                Data = new[] { Convert.ToByte(isEnabled) };
            else
            {
                Data = new[] { (byte)instance, Convert.ToByte(isEnabled) };
            }
        }

        // either Instance and/or TPG
        protected override bool IsFirmwareSpecific => true;
        /// <summary>
        /// This size reads Firmware, so the firmware must be known before the size is evaluated.
        /// Va3xxx gives 2 bytes and every other family gives 1.
        /// </summary>
        protected override ushort DefaultSize => (ushort)(Firmware.Family.In(ChipFamily.Va3xxx) ? 2 : 1);

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Reading the last byte finds the flag in both layouts: index 1 after the instance
                // byte, or index 0 when there is no instance.
                return Convert.ToBoolean(Data[Size - 1]);
            }
        }
    }
}
