/*
 * Pairs an input connector and an output connector as one edge.
 */
namespace ValUE.Business.Graphs2 {
    public class GraphEdge {
        public GraphConnector Input { get; set; }
        public GraphConnector Output { get; set; }
    }
}
