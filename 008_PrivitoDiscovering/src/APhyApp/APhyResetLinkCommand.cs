/*
 * Builds the reset-link command. Its parameter is the raw port id byte followed by the reset mode
 * narrowed to one byte, and the second constructor applies both through Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyResetLinkCommand : APhyAppCommand
    {
        #region Constructors

        public APhyResetLinkCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_RESET_LINK, 0) {}

        public APhyResetLinkCommand(byte portId, APhyLinkResetModeEnum mode)
            : base(HostCmdEnum.HOST_CMD_APHY_RESET_LINK, 0) => Init(portId, mode);

        #endregion

        #region Public methods

        public void Init(byte portId, APhyLinkResetModeEnum mode) => Parameter = new byte[] { portId, (byte)mode };

        #endregion
    }
}
