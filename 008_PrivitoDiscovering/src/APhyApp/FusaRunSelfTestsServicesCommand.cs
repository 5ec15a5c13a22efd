/*
 * Builds a request that runs self-tests for the services selected by an int; with the
 * parameterless constructor, Init must supply that value.
 */
using Privito.Communication.APhy;
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class FusaRunSelfTestsServicesCommand : APhyAppCommand
    {
        public FusaRunSelfTestsServicesCommand() : base(HostCmdEnum.HOST_CMD_FUSA_RUN_SELFTESTS)
        {
        }

        public FusaRunSelfTestsServicesCommand(int services) : base(HostCmdEnum.HOST_CMD_FUSA_RUN_SELFTESTS)
        {
            Init(services);
        }

        public void Init(int services)
        {
            List<byte> paramList = new List<byte>();
            // The services value is the only content of the payload.
            paramList.AddRange(ByteConverter.GetBytes(services));

            Parameter = paramList.ToArray();
        }
    }
}
