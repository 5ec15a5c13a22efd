/*
 * Builds a parameterless request that sends the register-controller command code.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class RegisterControllerCommand : APhyAppCommand
    {
        public RegisterControllerCommand() : base(HostCmdEnum.HOST_CMD_REGISTER_CONTROLLER)
        {
        }
    }
}
