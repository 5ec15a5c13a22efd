/*
 * Builds the command that clears the transmit BIST count for a port. The parameter is the raw port
 * id as a single byte.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistClearCountTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistClearCountTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_CLEAR_COUNT_TX,0) {}

        public BistClearCountTxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_CLEAR_COUNT_TX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
