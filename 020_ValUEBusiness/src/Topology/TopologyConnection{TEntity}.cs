/*
 * Binds a topology connection to a domain entity and configures its behaviour by the entity's
 * runtime type. Sessions can attach only between different nodes, links start detached and support
 * path-through, and AIE links start attached and attachable. For sessions, Actions adds a
 * Terminate command, and TerminateSession hands the work to the owning TopologyGraph.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Discovering;
using ValUE.Business.Graphs;

namespace ValUE.Business.Topology
{
	public class TopologyConnection<TEntity> : TopologyConnection
	{
		#region Properties

		public override List<GraphAction> Actions
		{
			get
			{
				var commands = base.Actions;

				if (Entity is Session)
				{
					var sess = Entity as Session;
					var partner1 = sess.Partner1 as TAdaptor;
					var partner2 = sess.Partner2 as TAdaptor;

					// Terminate is hidden only when both partners are TAdaptors on Va60xx-family
					// chips; a session with any non-TAdaptor partner still gets it.
					if (partner1 != null && partner1.TGroup.Chip.Family.IsVa60xx()
						&& partner2 != null && partner2.TGroup.Chip.Family.IsVa60xx())
					{ }
					else
						commands.Add(new GraphAction("Terminate", TerminateSession));
				}

				return commands;
			}
		}

		public TEntity Entity { get; set; }

		#endregion

		#region Methods

		public TopologyConnection(IGraphConnector from, IGraphConnector to, TEntity entity)
			: base(from, to)
		{
			Entity = entity;
			// These are independent checks. An entity matching none of them keeps the base
			// defaults: no attaching, no path-through, attached.
			if (Entity is Session)
			{
				// A session whose two adaptors sit on the same node cannot be attached or
				// detached.
				IsSupportAttaching = !(Connector1.Node == Connector2.Node);
				IsSupportPathThru = false;
				_isAttached = true;
			}

			if (Entity is Link)
			{
				IsSupportAttaching = false;
				IsSupportPathThru = true;
				// Links start detached, so their Route reads as empty.
				_isAttached = false;
			}

			if (Entity is AieLink)
			{
				IsSupportAttaching = true;
				IsSupportPathThru = false;
				_isAttached = true;
			}
		}

		public override string ToString() => Entity.ToString();

        #endregion


        /// <summary>
        /// Does nothing unless the entity is a Session and the line belongs to a TopologyGraph.
        /// </summary>
        public void TerminateSession()
		{
			if (Entity is Session)
			{
				if (Graph is TopologyGraph graph)
				{
					graph.TerminateSession(this as TopologyConnection<Session>);
				}
			}
        }
    }
}
