/*
 * Builds the configure command for one port. Init stores the port enum, narrowed to one byte, as
 * the whole parameter, and the port constructor calls Init for you.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyConfigureCommand : APhyAppCommand
    {
        #region Constructors

        public APhyConfigureCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CONFIGURE, 0) { }

        public APhyConfigureCommand(APhyPortEnum port)
            : base(HostCmdEnum.HOST_CMD_APHY_CONFIGURE, 0) => Init(port);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new byte[] { (byte)port };

        #endregion
    }
}
