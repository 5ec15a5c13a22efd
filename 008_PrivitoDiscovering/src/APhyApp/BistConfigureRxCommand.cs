/*
 * Builds the receive-side BIST configure command for one port. The parameter is the raw port id as
 * a single byte, applied by Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistConfigureRxCommand : APhyAppCommand
    {
        #region Constructors

        public BistConfigureRxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_CONFIGURE_RX, 0) { }

        public BistConfigureRxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_CONFIGURE_RX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
