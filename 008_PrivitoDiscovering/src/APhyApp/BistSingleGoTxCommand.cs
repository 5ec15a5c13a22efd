/*
 * Builds the single-go BIST transmit command for one port. The parameter is the raw port id as a
 * single byte, set by Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistSingleGoTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistSingleGoTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_SINGLE_GO_TX, 0) {}

        public BistSingleGoTxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_SINGLE_GO_TX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
