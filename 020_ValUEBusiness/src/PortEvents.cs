/*
 * Event payloads about a Port: added, removed, a changed property, and changes of protocol, logger
 * beacon MAC, and A-PHY device tree or sync state. Each derives from PortEvent and holds the port
 * it concerns, read-only after construction.
 */
namespace ValUE.Business
{
    public abstract class PortEvent
    {
        public Port Port { get; }

        public PortEvent(Port port)
        {
            Port = port;
        }
    }

    public class PortAddedEvent : PortEvent
    {
        public PortAddedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortRemovedEvent : PortEvent
    {
        public PortRemovedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortChangedEvent : PortEvent
    {
        /// <summary>
        /// Names the changed port property as a plain string; the constructor stores it unchecked,
        /// so subscribers must match it by exact text.
        /// </summary>
        public string Property { get; }

        public PortChangedEvent(Port port, string property)
            : base(port)
        {
            Property = property;
        }
    }

    /// <summary>
    /// Carries no old or new protocol; handlers read the current state from Port.
    /// </summary>
    public class PortProtocolChangedEvent : PortEvent
    {
        public PortProtocolChangedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortLoggerBeaconMacChangedEvent : PortEvent
    {
        public PortLoggerBeaconMacChangedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortAPhyDeviceTreeLoadedEvent : PortEvent
    {
        public PortAPhyDeviceTreeLoadedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortAPhyDeviceTreeStateChangedEvent : PortEvent
    {
        public PortAPhyDeviceTreeStateChangedEvent(Port port)
            : base(port)
        {
        }
    }

    public class PortAPhySyncStateChangedEvent : PortEvent
    {
        public PortAPhySyncStateChangedEvent(Port port)
            : base(port)
        {
        }
    }
}
