/*
 * Builds the stop form of the ESS verify request, with a fixed payload under the start-verify
 * command code.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaEssStopVerifyCommand : APhyAppCommand
    {
        public FusaEssStopVerifyCommand() : base(HostCmdEnum.HOST_CMD_FUSA_ESS_START_VERIFY)
        {
            Init();
        }

        private void Init()
        {
            List<byte> paramList = new List<byte>();
            // A leading 0 selects stop, and a zero timeout follows; Init is private, so no caller
            // can change this payload.
            paramList.Add(0);
            paramList.AddRange(ByteConverter.GetBytes(0));

            Parameter = paramList.ToArray();
        }
    }
}
