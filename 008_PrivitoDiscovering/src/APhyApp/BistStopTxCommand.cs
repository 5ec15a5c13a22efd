/*
 * Builds the BIST transmit stop command. The parameter is the raw port id as a single byte, set by
 * Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistStopTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistStopTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_STOP_TX, 0) {}

        public BistStopTxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_STOP_TX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
