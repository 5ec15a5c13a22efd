/*
 * Builds a request that starts ESS verification with a timeout; it shares its command code with
 * the stop-verify request and differs only in the leading byte of the payload.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaEssStartVerifyCommand : APhyAppCommand
    {
        public FusaEssStartVerifyCommand() : base(HostCmdEnum.HOST_CMD_FUSA_ESS_START_VERIFY)
        {
        }

        public FusaEssStartVerifyCommand(int timeout) : base(HostCmdEnum.HOST_CMD_FUSA_ESS_START_VERIFY)
        {
            Init(timeout);
        }

        public void Init(int timeout)
        {
            List<byte> paramList = new List<byte>();
            // A leading 1 selects start; the stop-verify request sends 0 in this position under
            // the same command code.
            paramList.Add(1);
            paramList.AddRange(ByteConverter.GetBytes(timeout));

            Parameter = paramList.ToArray();
        }
    }
}
