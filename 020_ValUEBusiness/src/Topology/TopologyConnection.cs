/*
 * Models one on-screen line between two topology connectors that can be attached to or detached
 * from a route of connectors. Detaching and reattaching only flip a flag: the stored route is
 * kept, and Route reads as empty while detached. Each toggle publishes change events for Route,
 * Actions and IsAttached, then asks the unit node at each end to reposition its adaptors. The
 * constructor subscribes to property changes of its own two endpoints, and republishes
 * PathThruSessions when an endpoint's ConnectionPipes changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using ValUE.Business.Graphs;


namespace ValUE.Business.Topology
{
	public class TopologyConnection : GraphLine, IGraphActionProvider
	{
		
		#region Fields

		/// <summary>
		/// The raw route is kept here even while detached, so reattaching restores the same
		/// connectors.
		/// </summary>
		public IEnumerable<TopologyConnector> _route;
		/// <summary>
		/// Starts true; the generic subclass constructor resets it for each entity kind.
		/// </summary>
		protected bool _isAttached = true;

		#endregion


		#region Properties

		public string Caption { get; set; } = string.Empty;
		public string ShortCaption { get; set; } = string.Empty;
		
		public TopologyConnection(IGraphConnector from, IGraphConnector to)
			: base(from, to)
		{
			// The filter passes only events about this line's own endpoints, which the base
			// constructor has already stored as From and To.
			EventAggregator.Subscribe<GraphEntityPropertyChangedEvent>(
				(e) => e.Entity == Connector1 || e.Entity == Connector2,
				HandleConectorPropertyChanged
			);
		}

		/// <summary>
		/// Null when From is not a TopologyConnector, because of the as cast.
		/// </summary>
		public TopologyConnector Connector1
		{
			get => From as TopologyConnector;
		}

		public TopologyConnector Connector2
		{
			get => To as TopologyConnector;
		}

		/// <summary>
		/// True only when attached and the route holds exactly two TAdaptorConnector and two
		/// ChipPortConnector entries, e.g. adaptor, port, port, adaptor. A route crossing three
		/// chip ports fails, and a detached line fails because Route is empty.
		/// </summary>
		public bool IsValiadAttachedRoute => 
			IsAttached &&
			Route.OfType<TAdaptorConnector>().Count() == 2 &&
			Route.OfType<ChipPortConnector>().Count() == 2;

		public virtual bool IsSupportAttaching { get; set; }

		public virtual bool IsSupportPathThru { get; set; }

		public bool IsAttached => _isAttached;

		/// <summary>
		/// Empty unless attaching is supported. Because Route is empty while detached, a detached
		/// line offers "Attach to Route", and an attached one with a non-empty route offers "Detach
		/// from Route".
		/// </summary>
		public virtual List<GraphAction> Actions
		{
			get
			{
				List<GraphAction> actionList = new List<GraphAction>();

				if (IsSupportAttaching)
				{
					if (!(Route == null || !Route.Any()))
					{
						actionList.Add(new GraphAction("Detach from Route", DeatachFromRoute));
					}
					else
					{
						actionList.Add(new GraphAction("Attach to Route", AttachToRoute));

					}
				}
				
				return actionList;
			}
		}

		/// <summary>
		/// The setter publishes a Route change so listeners redraw, even when the new value equals
		/// the old one.
		/// </summary>
		public IEnumerable<TopologyConnector> Route
		{
			get => _isAttached ? _route : new TopologyConnector[] { };
			set
            {
				_route = value;
				EventAggregator.Publish(new LinkChangedEvent(this, nameof(Route)));

			}
		}

		/// <summary>
		/// Returns null, not an empty sequence, when path-through is unsupported. Otherwise it
		/// returns the attached connections piped through either endpoint, with Distinct removing a
		/// connection that sits on both.
		/// </summary>
		public IEnumerable<TopologyConnection> PathThruSessions
		{
			get
			{
				if (IsSupportPathThru)
				{
					return GetConnectorsPipes().Where(x => x.IsAttached).Distinct();
				}
				return null;
			}
		}

		/// <summary>
		/// Both endpoints are dereferenced, so this needs From and To to be TopologyConnectors.
		/// </summary>
		private IEnumerable<TopologyConnection> GetConnectorsPipes()
		{
			return 
				Connector1.ConnectionPipes.OfType<TopologyConnection>().Concat(
				Connector2.ConnectionPipes.OfType<TopologyConnection>());
		}

		#endregion

		#region Methods

		private void DeatachFromRoute()
		{
			_isAttached = false;
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(Route)));
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(Actions)));
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(IsAttached)));

			UpdateConnector(Connector1);
			UpdateConnector(Connector2);
		}

		private void AttachToRoute()
		{
			_isAttached = true;
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(Route)));
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(Actions)));
			EventAggregator.Publish(new LinkChangedEvent(this, nameof(IsAttached)));

			UpdateConnector(Connector1);
			UpdateConnector(Connector2);
		}

		/// <summary>
		/// The subscription filter only matches the entity, so the property name is checked here.
		/// </summary>
		protected void HandleConectorPropertyChanged(
			GraphEntityPropertyChangedEvent e)
		{
			if(e.Entity is TopologyConnector && e.PropertyName == nameof(TopologyConnector.ConnectionPipes))
            {
				EventAggregator.Publish(new LinkChangedEvent(this, nameof(PathThruSessions)));
			}
		}

		private void UpdateConnector(TopologyConnector connector)
		{
			// Only TopologyUnitNode owners reposition their adaptors; other node types are left
			// unchanged.
			if (connector.Node is TopologyUnitNode tun)
			{
				tun.UpdateTAdaptorsPosition();
			}
		}

		public override string ToString() => Caption;
		
		
		#endregion
	}
}
