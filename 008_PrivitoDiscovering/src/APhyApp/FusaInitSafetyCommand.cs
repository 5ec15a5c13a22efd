/*
 * Builds a parameterless request that sends the FuSa init-safety command code.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class FusaInitSafetyCommand : APhyAppCommand
    {
        public FusaInitSafetyCommand() : base(HostCmdEnum.HOST_CMD_FUSA_INIT_SAFETY)
        {
        }
    }
}
