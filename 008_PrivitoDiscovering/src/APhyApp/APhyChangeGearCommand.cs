/*
 * Builds the change-gear command for one port. Init packs the port and the gear into a two-byte
 * parameter, port first. The second constructor calls Init straight away.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyChangeGearCommand : APhyAppCommand
    {
        #region Constructors

        public APhyChangeGearCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CHANGE_GEAR, 0) { }

        public APhyChangeGearCommand(APhyPortEnum port, APhyLinkGearModeEnum gear)
            : base(HostCmdEnum.HOST_CMD_APHY_CHANGE_GEAR, 0) => Init(port, gear);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, APhyLinkGearModeEnum gear) => Parameter = new byte[] { (byte)port, (byte)gear };

        #endregion
    }
}
