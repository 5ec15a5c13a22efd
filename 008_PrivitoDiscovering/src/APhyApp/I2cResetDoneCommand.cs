/*
 * Builds an I2C done request that names a single port.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class I2cResetDoneCommand : APhyAppCommand
    {
        public I2cResetDoneCommand() : base(HostCmdEnum.HOST_CMD_I2C_DONE)
        {
        }
        public I2cResetDoneCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_I2C_DONE)
        {
            Init(portId);
        }
        public void Init(byte portId)
        {
            // The port id is the whole one-byte payload.
            Parameter = new byte[] { portId };
        }
    }
}
