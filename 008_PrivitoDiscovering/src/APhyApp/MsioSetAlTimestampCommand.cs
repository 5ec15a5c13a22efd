/*
 * Builds an MSIO request that turns AL timestamps on or off for one PHY.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetAlTimestampCommand : APhyAppCommand
    {
        public MsioSetAlTimestampCommand() : base(HostCmdEnum.HOST_CMD_MSIO_ENABLE_AL_TIMESTAMP)
        {
        }

        public MsioSetAlTimestampCommand(byte phyId, EnDisStateEnum state)
            : base(HostCmdEnum.HOST_CMD_MSIO_ENABLE_AL_TIMESTAMP)
        {
            Init(phyId, state);
        }

        public void Init(byte phyId, EnDisStateEnum state)
        {
            // The payload is two bytes: the PHY id, then the state value narrowed to a byte.
            Parameter = new byte[] { phyId, (byte)state };
        }
    }
}
