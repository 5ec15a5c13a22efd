/*
 * Reads the one-byte USB 2 mode and maps it to UsbMode.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class CurrentUsb2ModeLeaf : Leaf
    {
        public CurrentUsb2ModeLeaf()
            : base(LeafAddresses.CurrentUsb2Mode, 1)
        {
        }

        public UsbMode Mode
        {
            get
            {
                CheckIsValid();
                // Only 0, 1, 2, 4 and 255 are accepted. Any other value, such as 3, throws
                // InvalidOperationException instead of falling back to Unknown.
                switch (Data[0])
                {
                    case 0: return UsbMode.Off;
                    case 1: return UsbMode.Active;
                    case 2: return UsbMode.Suspended;
                    case 4: return UsbMode.Unknown;
                    case 255: return UsbMode.None;
                    default: throw new InvalidOperationException(string.Format("Unknown Usb Mode  {0}", Data[0]));
                }
            }
        }
    }
}
