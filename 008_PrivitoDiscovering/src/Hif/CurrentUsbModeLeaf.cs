/*
 * Maps the single byte of the current-USB-mode leaf onto UsbMode, reading it afresh after a
 * validity check on each access.
 */
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Regs.Hif;
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class CurrentUsbModeLeaf : Leaf
    {
        public CurrentUsbModeLeaf() : base(LeafAddresses.CurrentUsbMode, 1) { }

        public UsbMode Mode
        {
            get
            {
                CheckIsValid();
                // Codes 0, 1, 2, 4 and 0xFF are recognised; any other byte, including 3, throws
                // InvalidOperationException rather than returning a default.
                switch (Data[0])
                {
                    case 0:
                        return UsbMode.USB2;
                    case 1:
                        return UsbMode.USB3;
                    case 2:
                        return UsbMode.USBMixture;
                    case 0x04:
                        return UsbMode.USBExtend;
                    case 0xFF:
                        return UsbMode.NotS2P;
                    default:
                        throw new InvalidOperationException($"Unknown Usb Mode  {Data[0]}");
                }
            }
        }
    }
}
