/*
 * Builds the BIST transmit start command. The parameter is the raw port id as a single byte, set
 * by Init.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistStartTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistStartTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_START_TX, 0) {}

        public BistStartTxCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_START_TX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
