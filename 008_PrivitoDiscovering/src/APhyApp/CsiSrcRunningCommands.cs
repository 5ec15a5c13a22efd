/*
 * Commands that set the CSI source run state and read it back as a single byte.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class CsiSrcSetStateCommand : APhyAppCommand
    {
        public CsiSrcSetStateCommand(CsiStateEnum state) : base(HostCmdEnum.Hst_CSI_SRC_SET_STATE, 0)
        {
            Parameter = new[] { (byte)state };
        }

        public CsiSrcSetStateCommand() : base(HostCmdEnum.Hst_CSI_SRC_SET_STATE, 0)
        {
        }
    }

    public class CsiSrcGetStateCommand : APhyAppCommand
    {
        public CsiSrcGetStateCommand() : base(HostCmdEnum.Hst_CSI_SRC_GET_STATE, 1)
        {
        }

        public CsiStateEnum State
        {
            get
            {
                CheckIsValid();
                // A direct cast does not throw, so a byte outside CsiStateEnum comes back as an
                // unnamed enum value.
                return (CsiStateEnum)Data[0];
            }
        }
    }
}
