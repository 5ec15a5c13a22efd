/*
 * Builds the client-close command, which has no parameter and only a parameterless constructor.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ClientCloseCommand : APhyAppCommand
    {
        #region Constructors

        public ClientCloseCommand()
            : base(HostCmdEnum.HOST_CMD_CLIENT_CLOSE, 0) {}

        #endregion
    }
}
