/*
 * Unit messages all derive from UnitEvent and carry the affected Unit; only the change message
 * adds a property name.
 */
namespace ValUE.Business
{
    public abstract class UnitEvent
    {
        public Unit Unit { get; }

        public UnitEvent(Unit unit)
        {
            Unit = unit;
        }
    }

    public class UnitAddedEvent : UnitEvent
    {
        public UnitAddedEvent(Unit unit) : base(unit)
        {
        }
    }

    public class UnitRemovedEvent : UnitEvent
    {
        public UnitRemovedEvent(Unit unit) : base(unit)
        {
        }
    }

    public class UnitChangedEvent : UnitEvent
    {
        public string Property { get; }

        /// <summary>
        /// Without a property name, Property becomes an empty string rather than null, so handlers
        /// can compare it without a null check.
        /// </summary>
        public UnitChangedEvent(Unit unit) : this(unit, string.Empty)
        {
        }

        public UnitChangedEvent(Unit unit, string property) : base(unit)
        {
            Property = property;
        }
    }

    public class NetworkGraphSelectedNodeChangedEvent : UnitEvent
    {
        public NetworkGraphSelectedNodeChangedEvent(Unit unit) : base(unit)
        {
        }
    }
}
