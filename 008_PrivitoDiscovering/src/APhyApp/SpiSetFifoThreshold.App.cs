/*
 * Set and get commands for the SPI FIFO threshold as a 16-bit value. Set writes the threshold as a
 * two-byte Parameter and defaults to 0. Get expects exactly 2 Data bytes and decodes them with the
 * same ByteConverter, so byte order matches on both sides.
 */
using Privito.Communication.APhy;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetFifoThresholdCommand : APhyAppCommand
    {
        public SpiSetFifoThresholdCommand() : this(0)
        {
        }

        public SpiSetFifoThresholdCommand(ushort threshold) : base(HostCmdEnum.APhySpiSetFifoThreshold, 0)
        {
            Init(threshold);
        }

        public void Init(ushort threshold)
        {
            Parameter = ByteConverter.GetBytes((ushort)threshold);
        }
    }

    public class SpiGetFifoThresholdCommand : APhyAppCommand
    {
        public SpiGetFifoThresholdCommand() : base(HostCmdEnum.APhySpiGetFifoThreshold, 2)
        {
        }

        public ushort Threshold
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt16(Data);
            }
        }
    }
}
