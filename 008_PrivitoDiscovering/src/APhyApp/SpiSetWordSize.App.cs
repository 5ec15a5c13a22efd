/*
 * Set and get commands for the SPI word size. Set requires a SPIWordSizeEnum and sends it as one
 * byte. Get expects one Data byte and casts it back without checking that the value is defined.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetWordSizeCommand : APhyAppCommand
    {
        public SpiSetWordSizeCommand(SPIWordSizeEnum wordSize) : base(HostCmdEnum.APhySpiSetWordSize, 0)
        {
            Init(wordSize);
        }

        public void Init(SPIWordSizeEnum wordSize)
        {
            Parameter = new byte[] { (byte)wordSize };
        }
    }

    public class SpiGetWordSizeCommand : APhyAppCommand
    {
        public SpiGetWordSizeCommand() : base(HostCmdEnum.APhySpiGetWordSize, 1)
        {
        }

        public SPIWordSizeEnum WordSize
        {
            get
            {
                CheckIsValid();
                return (SPIWordSizeEnum)Data[0];
            }
        }
    }
}
