/*
 * Reads a 17-byte USB 3 general statistics record. Only byte 16, the VBUS state, is decoded.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class Usb3StatisticsGeneralLeaf : Leaf
    {
        public Usb3StatisticsGeneralLeaf()
            : base(LeafAddresses.Usb3StatisticsGeneral, 17)
        {
        }

        public VBusStatus VBusStatus
        {
            get
            {
                CheckIsValid();

                byte vbusStatus = Data[16];

                // 0 maps to Disconnected and 1 to Connected; any other code throws instead of
                // being mapped.
                switch (vbusStatus)
                {
                    case 0:
                        return VBusStatus.Disconnected;

                    case 1:
                        return VBusStatus.Connected;

                    default:
                        throw new Exception(string.Format("Unexpected VBUS code: {0}.", vbusStatus));
                }
            }
        }
    }
}
