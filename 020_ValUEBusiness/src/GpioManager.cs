using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.APhyApp;

namespace ValUE.Business
{
    /// <summary>
    /// GPIO and I2C controls of an A-PHY chip through the A-PHY application.
    /// </summary>
    public class GpioManager
    {
        public GpioManager(Chip chip)
        {
            Chip = chip;
        }

        public Chip Chip { get; }

        public void ResetI2c(byte portId, EnDisStateEnum state)
        {
            Chip.Port.CreateAPhyApi().ResetI2c(Chip, portId, state);
        }

        public void I2cNotifyResetDone(byte portId)
        {
            Chip.Port.CreateAPhyApi().I2cResetDone(Chip, portId);
        }

        public void I2cRemoteInitReset(byte portId, EnDisStateEnum state)
        {
            Chip.Port.CreateAPhyApi().I2cInitResetRemote(Chip, portId, state);
        }
    }

    /// <summary>
    /// A GPIO of a chip.
    /// </summary>
    public class Gpio
    {
        public Gpio(Chip chip, byte id)
        {
            Chip = chip;
            Id = id;
        }

        public Chip Chip { get; }

        public byte Id { get; }
    }

    /// <summary>
    /// A GPIO carried over a link: from a GPIO of one chip to a GPIO of the other.
    /// </summary>
    public class GpioRoute
    {
        public GpioRoute(Gpio source, Gpio target)
        {
            Source = source;
            Target = target;
        }

        public Gpio Source { get; }

        public Gpio Target { get; }
    }

    /// <summary>
    /// The GPIO routes of a link.
    /// </summary>
    public class GpioRoutesManager
    {
        public GpioRoutesManager(Link link)
        {
            Link = link;
        }

        public Link Link { get; }
    }
}
