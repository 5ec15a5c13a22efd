/*
 * Builds a request that maps an I2C transmit logical address to a physical address on a port.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class I2cConfTxLogicalAddrCommand : APhyAppCommand
    {
        public I2cConfTxLogicalAddrCommand() : base(HostCmdEnum.HOST_CMD_I2C_CONF_TX_LOGICAL_ADDR)
        {
        }

        public I2cConfTxLogicalAddrCommand(byte phyPort, byte logicalAddress, byte physicalAddress) 
            : base(HostCmdEnum.HOST_CMD_I2C_CONF_TX_LOGICAL_ADDR)
        {
            Init(phyPort, logicalAddress, physicalAddress);
        }

        public void Init(byte phyPort,byte logicalAddress, byte physicalAddress)
        {
            // The leading size byte counts the three bytes that follow, so the payload is {3,
            // port, logical, physical}.
            byte valSize = 3;
            Parameter = new byte[] { valSize, phyPort, logicalAddress, physicalAddress};
        }
    }
}
