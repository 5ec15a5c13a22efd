/*
 * Builds a request for the state of one FuSa service, identified by a uint; with the parameterless
 * constructor, Init must supply the service before sending.
 */
using Privito.Communication.APhy;
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class FusaGetServiceStateCommand : APhyAppCommand
    {
        public FusaGetServiceStateCommand() : base(HostCmdEnum.HOST_CMD_FUSA_GET_SERVICE_STATE)
        {
        }

        public FusaGetServiceStateCommand(uint service) : base(HostCmdEnum.HOST_CMD_FUSA_GET_SERVICE_STATE)
        {
            Init(service);
        }

        public void Init(uint service)
        {
            List<byte> paramList = new List<byte>();
            // The service id is the only content of the payload.
            paramList.AddRange(ByteConverter.GetBytes(service));

            Parameter = paramList.ToArray();
        }

    }
}
