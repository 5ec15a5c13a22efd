/*
 * Builds the command that clears the receive BIST counters for a port. The parameter is the raw
 * port id as a single byte.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistRxClearCountersCommand : APhyAppCommand
    {
        #region Constructors

        public BistRxClearCountersCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_CLEAR_COUNTERS_RX, 0) { }

        public BistRxClearCountersCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_CLEAR_COUNTERS_RX, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
