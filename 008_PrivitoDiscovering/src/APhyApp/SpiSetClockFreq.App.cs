/*
 * Set and get commands for the SPI clock frequency as a 32-bit value. The parameterless set
 * constructor sends 0. Get expects exactly 4 Data bytes.
 */
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetClockFreqCommand : APhyAppCommand
    {
        public SpiSetClockFreqCommand() : this(0)
        {
        }

        public SpiSetClockFreqCommand(uint freq) : base(HostCmdEnum.APhySpiSetClkFreq, 0)
        {
            Init(freq);
        }

        public void Init(uint freq)
        {
            Parameter = ByteConverter.GetBytes((uint)freq);
        }
    }

    public class SpiGetClockFreqCommand : APhyAppCommand
    {
        public SpiGetClockFreqCommand() : base(HostCmdEnum.APhySpiGetClkFreq, 4)
        {
        }

        public uint Freq
        {
            get
            {
                CheckIsValid();
                // Decoded with the same ByteConverter that encodes the set Parameter, so byte
                // order matches.
                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
