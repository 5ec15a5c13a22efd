/*
 * Chip-related message payloads. Most derive from ChipEvent, so each of those carries the Chip it
 * concerns. The port messages and BankChangedEvent stand apart and carry a ChipPort or a Bank
 * instead.
 */
namespace ValUE.Business
{
    public abstract class ChipEvent
    {
        public Chip Chip { get; }

        public ChipEvent(Chip chip)
        {
            Chip = chip;
        }
    }

    public class ChipChangedEvent : ChipEvent
    {
        /// <summary>
        /// Name of the changed chip member as a free-form string; nothing here checks it against
        /// real member names.
        /// </summary>
        public string Property { get; }
        public ChipChangedEvent(Chip chip, string property) : base(chip)
        {
            Property = property;
        }
    }

    public class ChipBanksUpdatedEvent : ChipEvent
    {
        public ChipBanksUpdatedEvent(Chip chip) : base(chip)
        {
        }
    }

    public class ChipPortsUpdatedEvent : ChipEvent
    {
        /// <summary>
        /// Count of ports removed in the update. Like Added, it is a plain int with no range check,
        /// so callers decide what zero or a negative value means.
        /// </summary>
        public int Removed { get; }

        public int Added { get; }

        public ChipPortsUpdatedEvent(Chip chip, int removed, int added) : base(chip)
        {
            Removed = removed;
            Added = added;
        }
    }

    public class ChipTGroupsUpdatedEvent : ChipEvent
    {
        public ChipTGroupsUpdatedEvent(Chip chip) : base(chip)
        {
        }
    }

    /// <summary>
    /// Not derived from ChipEvent; it carries only the port and has no Chip property.
    /// </summary>
    public class ChipPortEvent
    {
        public ChipPort Port { get; }

        public ChipPortEvent(ChipPort port)
        {
            Port = port;
        }
    }

    public class ChipPortChangedEvent : ChipPortEvent
    {
        public ChipPortChangedEvent(ChipPort port) : base(port)
        {
        }
    }

    public class ChipPortConfigurationLoadedEvent : ChipPortEvent
    {
        public ChipPortConfigurationLoadedEvent(ChipPort port) : base(port)
        {
        }
    }

    public class BankChangedEvent
    {
        public Bank Bank { get; }

        public string Property { get; private set; }
        public BankChangedEvent(Bank bank, string property)
        {
            Bank = bank;
            Property = property;
        }
    }

}
