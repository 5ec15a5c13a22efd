/*
 * Builds a change-state request whose parameter is the requested host state; the parameterless
 * constructor leaves the parameter unset until Init is called.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ChangeStateCommand : APhyAppCommand
    {
        public ChangeStateCommand() : base(HostCmdEnum.HOST_CMD_CHANGE_STATE)
        {
        }

        public ChangeStateCommand(HostStateEnum state)
            : base(HostCmdEnum.HOST_CMD_CHANGE_STATE)
        {
            Init(state);
        }

        public void Init(HostStateEnum state)
        {
            // The state's numeric value is widened to uint, and ByteConverter's encoding of that
            // value becomes the whole payload.
            Parameter = ByteConverter.GetBytes((uint)state);
        }
    }
}
