/*
 * Builds a parameterless request that sends the client-ready command code.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ClientReadyCommand : APhyAppCommand
    {
        public ClientReadyCommand() : base(HostCmdEnum.HOST_CMD_CLIENT_READY)
        {
        }
    }
}
