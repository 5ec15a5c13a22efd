/*
 * Set and get commands for the SPI adapter state. Set sends the state as one Parameter byte and
 * defaults to Disable. Get expects exactly one Data byte and casts it to EnDisStateEnum without a
 * range check.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetAdapterStateCommand : APhyAppCommand
    {
        public SpiSetAdapterStateCommand() : this(EnDisStateEnum.Disable)
        {
        }

        public SpiSetAdapterStateCommand(EnDisStateEnum state) : base(HostCmdEnum.APhySpiSetAdapterState, 0)
        {
            Init(state);
        }

        public void Init(EnDisStateEnum state)
        {
            Parameter = new byte[] { (byte)state };
        }
    }

    public class SpiGetAdapterStateCommand : APhyAppCommand
    {
        public SpiGetAdapterStateCommand() : base(HostCmdEnum.APhySpiGetAdapterState, 1)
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
