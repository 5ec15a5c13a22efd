/*
 * Builds the clear-DSP command. Its only parameter byte is the raw port id, taken as a byte rather
 * than a port enum.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyClearDspCommand : APhyAppCommand
    {
        #region Constructors

        public APhyClearDspCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_DSP, 0) { }

        public APhyClearDspCommand(byte portId)
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_DSP, 0) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        #endregion
    }
}
