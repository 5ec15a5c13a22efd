/*
 * Builds a request that clears one I2C transmit logical address on a port.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class I2cClearTxLogicalAddressCommand : APhyAppCommand
    {
        public I2cClearTxLogicalAddressCommand() : base(HostCmdEnum.HOST_CMD_I2C_CLEAR_TX_LOGICAL_ADDRESSES)
        {
        }

        public I2cClearTxLogicalAddressCommand(byte phyPort,byte logicalAddress)
            : base(HostCmdEnum.HOST_CMD_I2C_CLEAR_TX_LOGICAL_ADDRESSES)
        {
            Init(phyPort, logicalAddress);
        }

        public void Init(byte phyPort,byte logicalAddress)
        {
            // The leading size byte counts the two bytes that follow, so the payload is {2, port,
            // address}.
            byte valSize = 2;
            Parameter = new byte[] { valSize, phyPort, logicalAddress };
        }
    }
}
