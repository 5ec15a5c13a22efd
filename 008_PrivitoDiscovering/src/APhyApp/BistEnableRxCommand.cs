/*
 * Builds the receive-side BIST enable command. The parameter is the raw port id as a single byte,
 * set by Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistEnableRxCommand : APhyAppCommand
    {
        #region Constructors

        public BistEnableRxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_ENABLE_RX, 0) {}

        public BistEnableRxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_ENABLE_RX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
