/*
 * Builds a request that moves the services selected by an int mask; with the parameterless
 * constructor, Init must supply the mask.
 */
using Privito.Communication.APhy;
using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class FusaMoveHwToSwServicesCommand : APhyAppCommand
    {
        public FusaMoveHwToSwServicesCommand() : base(HostCmdEnum.HOST_CMD_FUSA_MOVE_HW_TO_SW_SERVICES)
        {
        }

        public FusaMoveHwToSwServicesCommand(int srvcList) : base(HostCmdEnum.HOST_CMD_FUSA_MOVE_HW_TO_SW_SERVICES)
        {
            Init(srvcList);
        }

        public void Init(int srvcList)
        {
            List<byte> paramList = new List<byte>();
            // The service mask is the only content of the payload.
            paramList.AddRange(ByteConverter.GetBytes(srvcList));

            Parameter = paramList.ToArray();
        }
    }
}
