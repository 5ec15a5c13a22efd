/*
 * Builds the CSI source freeze-counters command. Its single parameter byte is 1 for true and 0 for
 * false.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class CsiSrcFreezeCounters : APhyAppCommand
    {
        #region Constructors

        public CsiSrcFreezeCounters()
            : base(HostCmdEnum.HOST_CMD_CSI_SRC_FREEZE_COUNTERS) { }

        public CsiSrcFreezeCounters(bool freeze)
            : base(HostCmdEnum.HOST_CMD_CSI_SRC_FREEZE_COUNTERS, 0) => Parameter = new [] { System.Convert.ToByte(freeze) };

        #endregion
    }
}
