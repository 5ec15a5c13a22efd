/*
 * Set and get commands for the SPI round-trip delay as a 32-bit value. Set takes the delay in its
 * constructor and sends it as four Parameter bytes. Get expects exactly 4 Data bytes, decoded with
 * the same ByteConverter.
 */
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetRoundTripDelayCommand : APhyAppCommand
    {
        public SpiSetRoundTripDelayCommand(uint delay) : base(HostCmdEnum.APhySpiSetRttDelays, 0)
        {
            Init(delay);
        }

        public void Init(uint delay)
        {
            Parameter = ByteConverter.GetBytes((uint)delay);
        }
    }

    public class SpiGetRoundTripDelayCommand : APhyAppCommand
    {
        public SpiGetRoundTripDelayCommand() : base(HostCmdEnum.APhySpiGetRttDelays, 4)
        {
        }

        public uint Delay
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
