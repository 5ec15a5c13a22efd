/*
 * Builds an MSIO sample-rate request that carries a PHY id and a one-byte rate.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetSampleRateCommand : APhyAppCommand
    {
        public MsioSetSampleRateCommand() : base(HostCmdEnum.HOST_CMD_MSIO_SETFRAKRATE)
        {
        }

        public MsioSetSampleRateCommand(byte phyId, byte smapleRate)
            : base(HostCmdEnum.HOST_CMD_MSIO_SETFRAKRATE)
        {
            Init(phyId, smapleRate);
        }

        public void Init(byte phyId, byte smapleRate)
        {
            // The payload is two bytes: the PHY id, then the rate.
            Parameter = new byte[] { phyId, smapleRate };
        }
    }
}
