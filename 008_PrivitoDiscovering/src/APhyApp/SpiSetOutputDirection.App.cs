/*
 * Set and get commands for the SPI output direction. Set sends the direction as one byte and
 * defaults to ClockAndDataToFpga. Get expects exactly one Data byte.
 */
using System;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetOutputDirectionCommand : APhyAppCommand
    {
        public SpiSetOutputDirectionCommand() : this(SPIOutputDirEnum.ClockAndDataToFpga)
        {
        }

        public SpiSetOutputDirectionCommand(SPIOutputDirEnum direction) : base(HostCmdEnum.APhySpiSetOutputDir, 0)
        {
            Init(direction);
        }

        public void Init(SPIOutputDirEnum direction)
        {
            Parameter = new byte[] { (byte)direction };
        }
    }

    public class SpiGetOutputDirectionCommand : APhyAppCommand
    {
        public SpiGetOutputDirectionCommand() : base(HostCmdEnum.APhySpiGetOutputDir, 1)
        {
        }

        public SPIOutputDirEnum OutputDir
        {
            get
            {
                CheckIsValid();
                // Codes are mapped explicitly rather than cast: 0 is ClockAndDataToFpga and 1 is
                // ClockAndDataFromFpga. Any other value, such as 2, throws NotSupportedException
                // instead of producing an undefined enum value.
                switch (Data[0])
                {
                    case (byte)0:
                        return SPIOutputDirEnum.ClockAndDataToFpga;
                    case (byte)1:
                        return SPIOutputDirEnum.ClockAndDataFromFpga;
                    default:
                        throw new NotSupportedException(string.Format("SPI Output Direction with code {0} is not Supported", Data[0]));
                }
            }
        }
    }
}
