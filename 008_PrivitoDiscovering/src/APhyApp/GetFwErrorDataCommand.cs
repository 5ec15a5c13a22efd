/*
 * Reads the firmware error record by handing the response bytes to FwErrorData for parsing.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class GetFwErrorDataCommand : APhyAppCommand
    {
        public GetFwErrorDataCommand() : base(HostCmdEnum.HOST_CMD_GET_FWERROR_DATA, (ushort)28)
        {
        }

        public FwErrorData ErrorData
        {
            get
            {
                CheckIsValid();
                // Each access builds and deserializes a new instance, so callers never share one
                // object.
                var errorData =  new FwErrorData();
                errorData.Deserialize(Data);
                return errorData;
            }
        }
    }
}
