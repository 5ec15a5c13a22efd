using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Discovering.APhy;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// An A-PHY port of a VA70xx chip, with its BIST generator and analyzer.
    /// </summary>
    public class APhyPort : ChipPort
    {
        public APhyPort(Chip chip, ushort id, bool enabled)
            : base(chip, id, LinkType.APhy, PortSide.Undefined, enabled)
        {
            APhyBistTx = new APhyBistTx(this);
            APhyBistRx = new APhyBistRx(this);
        }

        public APhyBistTx APhyBistTx { get; }

        public APhyBistRx APhyBistRx { get; }

        /// <summary>
        /// The configured gear and cable type; null until LoadConfiguration has read them.
        /// </summary>
        public APhyLinkGearModeEnum? LinkGear { get; private set; }

        public APhyCableTypeEnum? CableType { get; private set; }

        /// <summary>
        /// Reads the gear and cable type from the chip's strap pins (overrides applied) and
        /// publishes ChipPortConfigurationLoadedEvent. False when the chip has no strap pins
        /// configuration or it could not be read.
        /// </summary>
        public bool LoadConfiguration()
        {
            var config = Va70xxStrapPinsConfig.Create(Chip);
            if (config == null || !config.Load())
                return false;

            LinkGear = Id < config.APhyGears.Length ? config.APhyGears[Id] : null;
            CableType = config.APhyCableType;
            PubSubEvents.EventAggregator.Publish(new ChipPortConfigurationLoadedEvent(this));
            return true;
        }
    }
}
