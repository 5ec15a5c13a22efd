/*
 * Builds the 7044 link-up command, which uses HOST_CMD_LINK_UP7044. Its parameter is only the
 * port, narrowed to a single byte.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyLinkUp7044Command : APhyAppCommand
    {
        #region Constructors

        public APhyLinkUp7044Command()
            : base(HostCmdEnum.HOST_CMD_LINK_UP7044, 0) { }

        public APhyLinkUp7044Command(APhyPortEnum port)
            : this() => Init(port);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new byte[] { (byte)port};

        #endregion
    }
}
