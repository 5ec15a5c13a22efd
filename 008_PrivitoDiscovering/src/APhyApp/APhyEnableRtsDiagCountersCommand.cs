/*
 * Builds the command that switches a port's RTS diagnostic counters on or off. The parameter is
 * the port byte followed by the state, which Convert.ToByte turns into 1 for true and 0 for false.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyEnableRtsDiagCountersCommand : APhyAppCommand
    {
        #region Constructors

        public APhyEnableRtsDiagCountersCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_ENABLE_RTS_DIAG_COUNTERS, 0) { }

        public APhyEnableRtsDiagCountersCommand(APhyPortEnum port, bool state)
            : base(HostCmdEnum.HOST_CMD_APHY_ENABLE_RTS_DIAG_COUNTERS, 0) => Init(port, state);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, bool state) => Parameter = new byte[] { (byte)port, System.Convert.ToByte(state) };

        #endregion
    }
}
