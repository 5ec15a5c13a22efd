/*
 * Connector on a graph node that records its direction, whether a line is attached, and whether
 * its lines count for node placement.
 */
using System.Collections.Generic;

namespace ValUE.Business.Graphs {
    public abstract class GraphConnector : IGraphConnector {

        public GraphNode Node { get; set; }

        public virtual ConnectorDirection Direction { get; set; }
        public bool IsConnected { get; set; }
        public bool AffectsPlacement { get; set; } = true;

        public abstract IEnumerable<GraphConnector> Neighbors { get; }
    }

    public class SingleExternalGraphConnector : GraphConnector {
        public virtual GraphLine Link { get; set; }
        public virtual List<GraphLine> InnerLinks { get; set; } = new List<GraphLine>();

        public override IEnumerable<GraphConnector> Neighbors {

            get {
                // Yields the partner at the other end of Link, then the partner of each inner
                // link. A partner that is not a GraphConnector comes out as null.
                if (Link != null) yield return Link.GetConnectorPartner(this) as GraphConnector;
                foreach (var innerLink in InnerLinks) yield return innerLink.GetConnectorPartner(this) as GraphConnector;
            }
        }
    }
}
