/*
 * Reads the HDMI output default EDID through EdidBase. The default size grows to 512 bytes when
 * the firmware version is FW_5_5_19 or later and otherwise stays at the base size.
 */
using System;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class Vs3kHdmiOutDefaultEdidLeaf : EdidBase
    {
        public Vs3kHdmiOutDefaultEdidLeaf()
            : base(LeafAddresses.HdmiOutDefaultEdid)
        { }
            
        protected override Boolean IsFirmwareSpecific
        {
            get { return true; }
        }

        protected override UInt16 DefaultSize
        {
            get
            {
                return Firmware.Version >= FirmwareVersion.FW_5_5_19 ? (UInt16)512 : base.DefaultSize;
            }
        }
    }
}
