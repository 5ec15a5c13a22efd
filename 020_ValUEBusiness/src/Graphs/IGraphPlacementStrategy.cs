/*
 * Layout contract: Graph first groups nodes into ordered columns from the given lines, then passes
 * those groups back so node coordinates can be set.
 */
using System.Collections.Generic;

namespace ValUE.Business.Graphs {
    public interface IGraphPlacementStrategy {

        int XOrigin { get; set; }
        int YOrigin { get; set; }
        IEnumerable<IEnumerable<GraphNode>> GroupNodesIntoPlacementGroups(IEnumerable<GraphNode> nodes, IEnumerable<GraphLine> lines);
        void SetNodesCoordinates(IEnumerable<IEnumerable<GraphNode>> groups, int horizontalSpacing, int verticalSpacing);
    }
}
