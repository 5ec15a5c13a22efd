/*
 * Decodes three 32-bit state values from a 12-byte response.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class GetStatesCommand : APhyAppCommand
    {
        public GetStatesCommand() : base(HostCmdEnum.HOST_CMD_GET_STATES, 12)
        {
        }

        public (HostStateEnum, HostStateEnum, DeviceStateEnum) States
        {
            get 
            {
                CheckIsValid();

                // The three values sit at offsets 0, 4 and 8. The first is narrowed to its low
                // byte and then cast to the host-state enum, and the other two are cast directly.
                byte valConnectedWithDev = (byte) ByteConverter.ToUInt32(Data, 0);
                HostStateEnum hwAstate = (HostStateEnum)ByteConverter.ToUInt32(Data, 4);
                DeviceStateEnum devState = (DeviceStateEnum)ByteConverter.ToUInt32(Data, 8);
                return (((HostStateEnum)valConnectedWithDev), hwAstate, devState);
            }
        }
    }
}
