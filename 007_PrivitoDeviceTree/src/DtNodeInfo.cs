using System.Collections.Generic;
using System.Linq;
using Privito.DeviceTree;

namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides a class by which parts of the device tree can be initialized and properties of the device tree can be accessed externally
    /// </summary>
    public class DtNodeInfo : IDtNode
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="DtNodeInfo"/> class
        /// </summary>
        /// <param name="name">The name of the node</param>
        /// <param name="properties">An array of node properties</param>
        /// <param name="nodes">An array of the node's nodes</param>
        public DtNodeInfo(string name, IEnumerable<IDtProperty> properties, IEnumerable<IDtNode> nodes)
        {
            Name = name;
            // Each child is rewrapped lazily by WithParent, so every enumeration of Nodes builds
            // fresh copies whose Parent is this node; a null list becomes empty.
            Nodes = nodes?.Select(n => n.WithParent(this)) ?? new List<IDtNode>();
            // Properties are kept as given, without copying; a null list becomes empty so callers
            // never test for null.
            Properties = properties ?? new List<IDtProperty>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtNodeInfo"/> class based on another <see cref="DtNodeInfo"/> instance
        /// </summary>
        /// <param name="parent">Parent of the node being copied</param>
        /// <param name="node">The node being copied</param>
        public DtNodeInfo(IDtNode parent, IDtNode node)
        {
            // The copy gets the new parent, and its own children are rewrapped again so the Parent
            // chain stays consistent all the way down.
            Parent = parent;
            Name = node.Name;
            Nodes = node.Nodes?.Select(n => n.WithParent(this)) ?? new List<IDtNode>();
            // Properties are shared with the copied node rather than duplicated.
            Properties = node.Properties ?? new List<IDtProperty>();
        }

        /// <summary>
        /// Gets the name of the node.
        /// </summary>
        /// <value>
        /// The name of the node.
        /// </value>
        public string Name { get; }
        /// <summary>
        /// Gets the parent node.
        /// </summary>
        /// <value>
        /// The parent node.
        /// </value>
        public IDtNode Parent { get; }
        /// <summary>
        /// Gets the child nodes of the current node.
        /// </summary>
        /// <value>
        /// The child nodes.
        /// </value>
        public IEnumerable<IDtNode> Nodes { get; }
        /// <summary>
        /// Gets the properties of the node
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public IEnumerable<IDtProperty> Properties { get; }
    }
}
