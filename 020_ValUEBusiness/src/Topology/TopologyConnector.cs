/*
 * Keeps a topology connector's link to its chip node and the unit node it sits on, plus the set of
 * graph lines routed through it. Each change to that set, and each Update call, is published as a
 * GraphEntityPropertyChangedEvent through EventAggregator, with the connector as the entity. The
 * generic subclass holds the typed entity, which feeds Description and ToString.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using ValUE.Business.Graphs;

namespace ValUE.Business.Topology
{
    /// <summary>
    /// A connector of a chip in the topology graph (port, T-adaptor or pin), on the node of its
    /// unit. ConnectionPipes are the connections routed through it.
    /// </summary>
    public abstract class TopologyConnector : SingleExternalGraphConnector
    {
        private readonly List<GraphLine> _pipes = new List<GraphLine>();

        protected TopologyConnector(TopologyChipNode chip)
        {
            Chip = chip;
            // A null chip leaves Node null instead of throwing.
            Node = chip?.UnitNode;
        }

        public TopologyChipNode Chip { get; }

        public abstract object InternalEntity { get; }

        public virtual string Description => InternalEntity?.ToString() ?? string.Empty;

        /// <summary>
        /// Hands out a copy, so callers may enumerate while AddPipe or RemovePipe changes the list.
        /// </summary>
        public IEnumerable<GraphLine> ConnectionPipes => _pipes.ToArray();

        public void AddPipe(GraphLine connection)
        {
            // A line is held at most once, and re-adding publishes nothing.
            if (_pipes.Contains(connection))
                return;
            _pipes.Add(connection);
            OnPropertyChanged(nameof(ConnectionPipes));
        }

        public void RemovePipe(GraphLine connection)
        {
            // Publishes only when the line was actually held.
            if (_pipes.Remove(connection))
                OnPropertyChanged(nameof(ConnectionPipes));
        }

        /// <summary>
        /// Tells the views that the connector's entity changed.
        /// </summary>
        public virtual void Update()
        {
            // No single property is named here; the event carries a null property name.
            OnPropertyChanged(null);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            EventAggregator.Publish(new GraphEntityPropertyChangedEvent { Entity = this, PropertyName = propertyName });
        }

        public override string ToString() => Description;
    }

    public abstract class TopologyConnector<TEntity> : TopologyConnector
    {
        protected TopologyConnector(TEntity entity, TopologyChipNode chip) : base(chip)
        {
            Entity = entity;
        }

        public TEntity Entity { get; }

        public override object InternalEntity => Entity;
    }
}
