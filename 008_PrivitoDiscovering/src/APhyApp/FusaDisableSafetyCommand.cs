/*
 * Builds a parameterless request that sends the FuSa disable command code.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class FusaDisableSafetyCommand : APhyAppCommand
    {
        public FusaDisableSafetyCommand() : base(HostCmdEnum.HOST_CMD_FUSA_DISABLE)
        {
        }
    }
}
