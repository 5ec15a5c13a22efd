/*
 * Builds an MSIO request that sets the AL state of a port to enabled or disabled.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetAlStateCommand : APhyAppCommand
    {
        public MsioSetAlStateCommand() : base(HostCmdEnum.HOST_CMD_MSIO_SET_AL_STATE)
        {
        }

        public MsioSetAlStateCommand(byte portId, EnDisStateEnum state)
            : base(HostCmdEnum.HOST_CMD_MSIO_SET_AL_STATE)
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
