/*
 * Two-step layout: first group nodes by their connecting lines, then give each group coordinates
 * using the given spacings.
 */
using System.Collections.Generic;

namespace ValUE.Business.Graphs
{
    public interface IGraphPlacementStrategy
    {
        IEnumerable<IEnumerable<GraphNode>> GroupNodesIntoPlacementGroups(IEnumerable<GraphNode> nodes, IEnumerable<GraphLine> connections);
        void SetNodesCoordinates(IEnumerable<IEnumerable<GraphNode>> groups, int horizontalSpacing, int verticalSpacing);
    }
}
