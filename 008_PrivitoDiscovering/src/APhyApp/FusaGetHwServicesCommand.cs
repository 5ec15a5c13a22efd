/*
 * Reads the hardware-services bitmask from the response as one 32-bit value.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class FusaGetHwServicesCommand : APhyAppCommand
    {
        public FusaGetHwServicesCommand() : base(HostCmdEnum.HOST_CMD_FUSA_GET_HW_SERVICES, 4)
        {
        }

        public uint HwServicesMask
        {
            get
            {
                CheckIsValid();
                // The value is decoded from the start of Data, with the byte order ByteConverter
                // uses.
                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
