/*
 * Builds a parameterless request that sends the clear-firmware-error-counter command code.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ClearFwErrorCounterCommand : APhyAppCommand
    {
        public ClearFwErrorCounterCommand() : 
            base(HostCmdEnum.HOST_CMD_CLEAR_FW_ERROR_COUNTER)
        {
        }
    }
}
