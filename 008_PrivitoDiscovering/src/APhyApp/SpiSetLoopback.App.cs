/*
 * Set and get commands for SPI loopback mode. Set has no parameterless constructor, so a state
 * must be given; it is sent as one byte. Get expects one Data byte and casts it back.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetLoopbackModeCommand : APhyAppCommand
    {
        public SpiSetLoopbackModeCommand(EnDisStateEnum state) : base(HostCmdEnum.APhySpiSetLoopbackMode, 0)
        {
            Init(state);
        }

        public void Init(EnDisStateEnum state)
        {
            Parameter = new byte[] { (byte)state };
        }
    }

    public class SpiGetLoopbackModeCommand : APhyAppCommand
    {
        public SpiGetLoopbackModeCommand() : base(HostCmdEnum.APhySpiGetLoopbackMode, 1)
        {
        }

        public EnDisStateEnum State
        {
            get
            {
                CheckIsValid();
                return (EnDisStateEnum)Data[0];
            }
        }
    }
}
