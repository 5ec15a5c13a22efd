/*
 * Asks whether BIST transmission has started. No parameter is set and one reply byte is reserved.
 * IsStarted treats any non-zero byte as true.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistGetStartTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistGetStartTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_GET_START_TX, 1) {}

        #endregion

        #region Public methods

        public bool IsStarted
        {
            get
            {
                CheckIsValid();
                return System.Convert.ToBoolean(Data[0]);
            }
        }

        #endregion
    }
}
