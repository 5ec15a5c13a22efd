/*
 * Builds the transmit-side BIST enable command. The parameter is the raw port id as a single byte,
 * set by Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistEnableTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistEnableTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_ENABLE_TX, 0) {}

        public BistEnableTxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_ENABLE_TX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
