/*
 * Builds the command that clears a port's RTS diagnostic counters, sending just the port as a
 * single parameter byte. The parameterless constructor leaves the parameter for a later Init call.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyClearRtsDiagCountersCommand : APhyAppCommand
    {
        #region Constructors

        public APhyClearRtsDiagCountersCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_RTS_DIAG_COUNTERS, 0)
        {
        }

        public APhyClearRtsDiagCountersCommand(APhyPortEnum port)
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_RTS_DIAG_COUNTERS, 0) => Init(port);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new[] { (byte)port };

        #endregion
    }
}
