/*
 * Reads or builds the BIST transmit enable leaf with the same layout rule as the receive enable
 * leaf. Va3xxx expects an instance byte before the flag, and other families expect only the flag.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistTxEnableLeaf : Leaf
    {
        public BistTxEnableLeaf() : base(LeafAddresses.BistTxEnable) { }

        public BistTxEnableLeaf(bool enabled, Nullable<byte> instance) : base(LeafAddresses.BistTxEnable)
        {
            Init(enabled, instance);
        }

        /// <summary>
        /// Init rebuilds Data from scratch, so it can reconfigure an existing leaf. A null instance
        /// gives one byte; a value gives two bytes, instance first.
        /// </summary>
        public void Init(bool enabled, Nullable<byte> instance)
        {
            if (instance == null)
                Data = new[] { Convert.ToByte(enabled) };
            else
            {
                Data = new[] { (byte)instance, Convert.ToByte(enabled) };
            }
        }

        // either Instance and/or TPG
        protected override bool IsFirmwareSpecific => true;
        /// <summary>
        /// Depends on Firmware, so the firmware must be known first. Va3xxx gives 2 bytes, every
        /// other family 1.
        /// </summary>
        protected override ushort DefaultSize => (ushort)(Firmware.Family.In(ChipFamily.Va3xxx) ? 2 : 1);

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Data[Size - 1] picks the flag in either layout, index 1 on Va3xxx and index 0
                // elsewhere.
                return Convert.ToBoolean(Data[Size - 1]);
            }
        }
    }
}
