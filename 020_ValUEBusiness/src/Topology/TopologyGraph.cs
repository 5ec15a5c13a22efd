/*
 * Keeps a graph in step with one Network. Units become nodes, links become connections between
 * ports, sessions become connections between adaptors, and AIE links become connections between
 * connectors. Discovery events filtered to this network drive the updates. A completed discovery
 * either rebuilds everything or applies the unit and link diff, then starts session and AIE
 * discovery. Their completion events come back into UpdateSessions and HandleAieDiscovered. The
 * Graph overrides keep each connector's Link field and pipes consistent as connections come and
 * go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Business.Graphs;
using ValUE.Common.Logging;

namespace ValUE.Business.Topology {
 
    public class TopologyGraph : Graph {
	    #region Instance Data

	    private Network _network;
	
	    public TopologyGraph(Network network)
	    {
		    _network = network;
		    // New nodes are placed starting 20 units from the top-left.
		    _nodesPlacementStrategy = new DefaultGraphPlacementStrategy 
		    { YOrigin = 20, XOrigin = 20 };

		    // The filters read _network when each event arrives, so after RebuildNetwork swaps
		    // networks, events from the new network pass.
		    EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(
			    e => e.Network == _network, HandleNetworkChanged);
		    EventAggregator.Subscribe<AieDiscoveredEvent>(
			    e => e.Network == _network, (AieDiscoveredEvent e) => HandleAieDiscovered(e));
		    EventAggregator.Subscribe<SessionsDiscoveredEvent>(
			    e => e.Network == _network, (SessionsDiscoveredEvent e) => HandleSessionsDiscovered(e));
	    }

	    #endregion

	    public Network Network
	    {
		    get => _network;
	    }
	    
	    /// <summary>
	    /// Only connectors on TopologyUnitNode nodes are included.
	    /// </summary>
	    public IEnumerable<IGraphConnector> AllConnectors
		{
			get => NetworkNodes.SelectMany(x => x.AllConnectors);
		}

		public IEnumerable<TopologyUnitNode> NetworkNodes 
		{
			get => Nodes.OfType<TopologyUnitNode>();
		}

        #region Graph overrides

        /// <summary>
        /// Each TopologyConnector end records the connection as its Link before the base adds it. A
        /// connector holds one Link, so a later connection on the same connector replaces it.
        /// </summary>
        public override void AddConnection(GraphLine connection)
        {
		    if (connection.From is TopologyConnector tnFrom)
		    {
			    tnFrom.Link = connection;	
		    }
		    
		    if (connection.To is TopologyConnector tnTo)
		    {
			    tnTo.Link = connection;
		    }
		    
		    base.AddConnection(connection);
	    }

        public override void DisconnectNodes(GraphLine connection)
        {
		    if (connection.From is TopologyConnector tnFrom)
		    {
			    tnFrom.Link = null;
		    }
		    
		    if (connection.To is TopologyConnector tnTo)
		    {
			    tnTo.Link = null;
		    }

		    // Remove connection from Attached routes
		    if (connection is TopologyConnection tc && tc.IsSupportAttaching)
		    {
			    // Every connector in the graph is scanned rather than the route, because Route
			    // reads as empty for a detached connection.
			    foreach (var conn in AllConnectors.OfType<TopologyConnector>())
			    {
				    conn.RemovePipe(tc);
			    }
		    }
		    
		    base.DisconnectNodes(connection);
	    }

        public override void RemoveNode(GraphNode node)
        {
		    if (node is TopologyUnitNode tn)
		    {
			    // The connectors are snapshotted, and so are the matching lines below, because
			    // DisconnectNodes changes Lines during the loop.
			    var connectors = tn.AllConnectors.ToArray();
			    for (int i = 0; i < connectors.Length; i++)
			    {
				    var removedConnector = connectors[i];
				    foreach (var line in
					    Lines.Where(x => x.From == removedConnector || x.To == removedConnector).ToArray())
				    {
					    DisconnectNodes(line);
				    }
			    }
		    }
		    
		    base.RemoveNode(node);
        }

        #endregion

        #region Domain Methods

        /// <summary>
        /// Only a pair of TAdaptorConnectors submits a session; anything else does nothing. The
        /// graph updates later through SessionsDiscoveredEvent, and failures are logged as
        /// warnings, not rethrown.
        /// </summary>
        public void CreateSession(TopologyConnector connector1, TopologyConnector connector2)
		{
			try
			{
				var t1 = connector1 as TAdaptorConnector;
				var t2 = connector2 as TAdaptorConnector;
				if (t1 != null && t2 != null)
				{
					_network.SessionManager.SubmitSession(t1.Entity, t2.Entity);
					_network.DiscoverSessions();
				}
			}
			catch (Exception ex)
			{
				Logs.Default.Warn("Failed to create session: " + ex.Message);
			}
		}

		public void CreateSession(ISessionPartner partner1, ISessionPartner partner2)
		{
			try
			{
				if (partner1 != null && partner2 != null)
				{
					_network.SessionManager.SubmitSession(partner1, partner2);
					_network.DiscoverSessions();
				}
			}
			catch (Exception ex)
			{
				Logs.Default.Warn("Failed to create session: " + ex.Message);
			}
		}

        /// <summary>
        /// Removal from the graph happens on the rediscovery that follows, not here.
        /// </summary>
        public void TerminateSession(TopologyConnection<Session> session)
        {
            try
            {
                _network.SessionManager.TerminateSession(session.Entity.SID);
                _network.DiscoverSessions();
            }
            catch (Exception ex)
            {
                Logs.Default.Warn("Failed to terminate session: " + ex.Message);
            }
        }

        /// <summary>
        /// A replaced topology or changed protocol triggers a full rebuild and returns early,
        /// skipping the Va6k refresh below. A topology change applies the diff incrementally, and
        /// if neither flag is set, only the refresh and discovery run.
        /// </summary>
        private void HandleNetworkChanged(NetworkDiscoveryCompletedEvent e)
        {
			if (e.TopologyReplaced || e.ProtocolChanged)
			{
				RebuildNetwork(_network);
				return;
			}
			else if (e.TopologyChanged)
			{	
				// This is a lazy query, so reading it again after the removals below reflects only
				// the surviving link lines.
				var connectionList = Lines.OfType<TopologyConnection<Link>>();
				var connections = connectionList.Where(x => !_network.Links.Contains(x.Entity)).ToArray();
				if (connections.Any())
				{
					foreach (var connection in connections)
					{
						DisconnectNodes(connection);
					}
				}

				foreach (var removed in e.Diff.UnitRemovals)
				{
					// RemoveNode also disconnects every line touching the node's connectors.
					var node = NetworkNodes.FirstOrDefault(x => x.Unit == removed.Unit);
					if (node != null)
					{
						RemoveNode(node);
					}
				}

				foreach (var addition in e.Diff.UnitAdditions)
				{
					var node = new TopologyUnitNode(addition.Unit);
					AddNode(node);
				}

				var existedLinks = connectionList.Select(x => x.Entity);
				var linksToAdd = _network.Links.Where(x => !existedLinks.Contains(x));
				if (linksToAdd.Any())
				{
					foreach (var link in linksToAdd)
					{
						var connection = CreateLinkConnection(link);
						if (connection != null)
						{
							AddConnection(connection);
						}
					}
				}
			}

            foreach (var item in AllConnectors.OfType<Va6kChipPortConnector>())
            {
                item.Update();
            }
            UpdateAllGraphConnections();
            UpdateLocalMonitoring();
        }

		public void UpdateAllGraphConnections()
		{
            // Both calls only start discovery; the results arrive as events handled below.
            if (Network.SessionManager.SessionsEnabled()) _network.DiscoverSessions();
			if (_network.AIEEnabled) _network.DiscoverAie();
		}

		public void UpdateLocalMonitoring()
		{
			// Only Va7xxx chips whose protocol SupportsVcp get local monitoring refreshed.
			var chipNodes = NetworkNodes.SelectMany(x => x.Chips).Where(x => x.Chip.Family == ChipFamily.Va7xxx && x.Chip.Protocol.SupportsVcp());
			foreach (var node in chipNodes)
			{
				node.UpdateVs3kLocalMonitoring();
			}
		}

		public void RebuildNetwork(Network network)
		{
			_network = network;
			RebuildNodes();

			UpdateAllGraphConnections();
			UpdateLocalMonitoring();
        }

		public void RebuildNodes()
		{
			// Nodes are added before links because CreateLinkConnection looks up ports on existing
			// nodes.
			Clear();

			foreach (var unit in _network.Units)
			{
				TopologyUnitNode node = new TopologyUnitNode(unit);
				AddNode(node);
			}

			foreach (var link in _network.Links)
			{
				var connection = CreateLinkConnection(link);
				if (connection != null)
				{
					AddConnection(connection);
				}
			}

            foreach (var item in AllConnectors.OfType<Va6kChipPortConnector>())
            {
                item.Update();
            }
        }

        public void UpdateSessions()
        {
            // Nothing is updated when the network has no local chip.
            if (_network.GetLocalChip() == null) return;

            UpdateSessionsInternal();
            foreach (var node in NetworkNodes.OfType<TopologyUnitNode>())
            {
                node.UpdateTAdaptorsPosition();
            }
        }

        private void UpdateSessionsInternal()
		{
			try
			{
				var sessions = _network.Sessions;
				var connections = Lines.OfType<TopologyConnection<Session>>();
				// A session line is stale when no discovered session IsSame its entity. Its pipes
				// are removed along its route before the line is disconnected.
				var connectionsForRemoval = connections.Where(x => !sessions.Any(y => y.IsSame(x.Entity)))
					.ToArray();
				foreach (var connection in connectionsForRemoval)
				{
					foreach (var connector in connection.Route)
					{
						connector.RemovePipe(connection);
					}
					DisconnectNodes(connection);
				}

				var adaptors = AllConnectors.OfType<TAdaptorConnector>();
				foreach (var session in sessions)
				{
					// connections is lazy, so it is re-evaluated for each session and includes
					// lines added earlier in this loop.
					if (!connections.Any(x => x.Entity.IsSame(session)))
					{
						var t1 = adaptors.FirstOrDefault(t => t.Entity.IsSame(
							session.Mac1, session.TGroup1, session.TAdaptor1));
						var t2 = adaptors.FirstOrDefault(t => t.Entity.IsSame(
							session.Mac2, session.TGroup2, session.TAdaptor2));
						if (t1 != null && t2 != null)
						{
							var connection = new TopologyConnection<Session>(t1, t2, session);
							IEnumerable<TopologyConnector> route;
							// Adaptors on different chips are routed through the graph's shortest
							// connector path. On one chip the route is just the two adaptors.
							if (t1.Chip != t2.Chip)
							{
								route = GraphHelper.FindShortestPathBetweenConnectors<TopologyConnector>(t1, t2);
							}
							else
							{
								route = new List<TopologyConnector> { t1, t2 };
							}

							// The route is set before AddConnection, then every connector on it
							// receives the connection as a pipe.
							connection.Route = route;

							AddConnection(connection);
							foreach (var connector in route)
							{
								connector.AddPipe(connection);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any exception stops the rest of the update and is only logged.
				Logs.Default.Warn("Failed to update sessions.", e);
			}
		}

		/// <summary>
		/// Marks the from port as From and the to port as To. Returns null when either port is not
		/// in the graph, and callers skip that case.
		/// </summary>
		private TopologyConnection<Link> CreateLinkConnection(Link link)
		{
			var ports = NetworkNodes.SelectMany(x => x.Ports);
			var from = ports.FirstOrDefault(x => x.Entity == link.From);
			var to = ports.FirstOrDefault(x => x.Entity == link.To);
			if (from != null && to != null)
			{
				from.Direction = ConnectorDirection.From;
				to.Direction = ConnectorDirection.To;
				return new TopologyConnection<Link>(from, to, link);
			}

			return null;
		}

		public IEnumerable<AieLink> BuildAieLinks(TopologyChipNode chip)
		{
			var resolver = new AieLinksResolver(chip);
			return resolver.Resolve();
		}

        #endregion

        #region Event Handlers

        /// <summary>
        /// The event payload is not read. The full AIE link set is rebuilt from every chip whose
        /// family SupportsAie, stale lines are removed with their pipes, and new ones get a
        /// two-connector route.
        /// </summary>
        private void HandleAieDiscovered(AieDiscoveredEvent e)
		{
			var chips = Nodes.OfType<TopologyUnitNode>().SelectMany(x => x.Chips);
			var connections = chips.Where(c => c.Chip.Family.SupportsAie()).Select(chip => BuildAieLinks(chip))
				.SelectMany(l => l).ToList();
			var connectionList = Lines.OfType<TopologyConnection<AieLink>>();
			var connectionsForRemoval = connectionList.Where(x => !connections.Any(y => y.IsSame(x.Entity)))
				.ToArray();
			
			foreach (var connection in connectionsForRemoval)
			{
				foreach (var connector in connection.Route)
				{
					connector.RemovePipe(connection);
				}
				DisconnectNodes(connection);
			}
			
			foreach (var aieConnection in connections)
			{
				if (!connectionList.Any(x => x.Entity.IsSame(aieConnection)))
				{
					var connection = new TopologyConnection<AieLink>(
						aieConnection.From, aieConnection.From, aieConnection) {
						Route = new List<TopologyConnector> { aieConnection.From, aieConnection.To }
					};
					AddConnection(connection);
					foreach (var connector in connection.Route)
					{
						connector.AddPipe(connection);
					}
				}
			}
		}
		
		private void HandleSessionsDiscovered(SessionsDiscoveredEvent e)
		{
			UpdateSessions();
		}

        #endregion
    }
}
