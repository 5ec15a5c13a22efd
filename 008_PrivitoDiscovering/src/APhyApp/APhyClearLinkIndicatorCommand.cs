/*
 * Builds the clear-link-indicator command. Its two-byte parameter holds the port followed by the
 * indication. Either construct it with both values, or call Init after the parameterless
 * constructor.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyClearLinkIndicatorCommand : APhyAppCommand
    {
        #region Constructors

        public APhyClearLinkIndicatorCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_LINK_INDICATOR, 0) { }

        public APhyClearLinkIndicatorCommand(APhyPortEnum port, APhyLinkIndicationEnum indication)
            : base(HostCmdEnum.HOST_CMD_APHY_CLEAR_LINK_INDICATOR, 0) => Init(port, indication);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, APhyLinkIndicationEnum indication) => Parameter = new byte[] { (byte)port, (byte)indication };

        #endregion
    }
}
