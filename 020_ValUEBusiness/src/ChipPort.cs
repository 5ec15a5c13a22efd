using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Privito.Abstractions;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// A port of a chip (HDBaseT, HDI, A-PHY, CSI, UART...), identified by its id and type.
    /// </summary>
    public class ChipPort
    {
        private bool _enabled;

        public ChipPort(Chip chip, ushort id, LinkType type)
            : this(chip, id, type, PortSide.Undefined, true)
        {
        }

        public ChipPort(Chip chip, ushort id, LinkType type, PortSide side, bool enabled)
        {
            Chip = chip;
            Id = id;
            Type = type;
            Side = side;
            _enabled = enabled;
        }

        public Chip Chip { get; }

        public ushort Id { get; }

        public LinkType Type { get; }

        public PortSide Side { get; }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        public bool IsAPhy => Type == LinkType.APhy;

        /// <summary>
        /// The port's node in the A-PHY device tree; null until the tree is bound (A-PHY ports).
        /// </summary>
        public Privito.Discovering.APhy.APhyPortDtNode DtNode { get; set; }

        /// <summary>
        /// The port number used in CSI virtual channel mappings.
        /// </summary>
        public byte VCMappingsPortId => (byte)Id;

        /// <summary>
        /// e.g. "APhy 0", "Csi 1 In".
        /// </summary>
        public string DisplayName => Side == PortSide.Undefined ? $"{Type} {Id}" : $"{Type} {Id} {Side}";

        public override string ToString() => DisplayName;

        /// <summary>
        /// Stores the value; a change publishes ChipPortChangedEvent.
        /// </summary>
        protected bool Set<T>(ref T storage, T value, [CallerMemberName] string property = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            PubSubEvents.EventAggregator.Publish(new ChipPortChangedEvent(this));
            return true;
        }
    }
}
