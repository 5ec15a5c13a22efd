/*
 * A line joins two connectors. IsSame treats it as undirected and matches either orientation, and
 * GetConnectorPartner returns the opposite end, or null when the given connector is neither end.
 */
using System.Linq;

namespace ValUE.Business.Graphs {
    public class GraphLine {
        public IGraphConnector From { get; }
        public IGraphConnector To { get; }

        public GraphLine(IGraphConnector from, IGraphConnector to) {
            From = from;
            To = to;
        }

        public bool IsSame(GraphLine other) {
            return (From == other.From && To == other.To) || (From == other.To && To == other.From);
        }

        public IGraphConnector GetConnectorPartner(IGraphConnector connector) {
            if (From == connector) {
                return To;
            }
            else if (To == connector) {
                return From;
            }
            return null;
        }

        /// <summary>
        /// Graph is read through the From connector's node.
        /// </summary>
        public Graph Graph => From.Node.Graph;
    }
}
