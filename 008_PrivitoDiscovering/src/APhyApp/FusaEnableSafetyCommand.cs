/*
 * Builds a FuSa enable request whose only parameter is a timeout; with the parameterless
 * constructor, Init supplies the timeout later.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaEnableSafetyCommand : APhyAppCommand
    {
        public FusaEnableSafetyCommand() : base(HostCmdEnum.HOST_CMD_FUSA_ENABLE)
        {
        }

        public FusaEnableSafetyCommand(int timeout) : base(HostCmdEnum.HOST_CMD_FUSA_ENABLE)
        {
            Init(timeout);
        }

        public void Init(int timeout)
        {
            List<byte> paramList = new List<byte>();
            // The timeout is the only content, so the payload is exactly ByteConverter's encoding
            // of the int.
            paramList.AddRange(ByteConverter.GetBytes(timeout));

            Parameter = paramList.ToArray();
        }
    }
}
