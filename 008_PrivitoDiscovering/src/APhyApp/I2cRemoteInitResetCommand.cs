/*
 * Builds an I2C remote init/reset request that carries a port id and an enable/disable state.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class I2cRemoteInitResetCommand : APhyAppCommand
    {
        public I2cRemoteInitResetCommand() : base(HostCmdEnum.HOST_CMD_I2C_REMOTE_INIT_RESET)
        {
        }

        public I2cRemoteInitResetCommand(byte portId, EnDisStateEnum state)
            : base(HostCmdEnum.HOST_CMD_I2C_REMOTE_INIT_RESET)
        {
            Init(portId, state);
        }

        public void Init(byte portId, EnDisStateEnum state)
        {
            // The payload is two bytes: the port, then the state value narrowed to a byte.
            Parameter = new byte[] { portId, (byte)state };
        }
    }
}
