using System.Collections.Generic;
using System.Linq;
using Privito.DeviceTree.Dts;

namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Provides a class to return the underlying DTS node objects
    /// </summary>
    public class DtsNode : DtsElement
    {
        private List<DtsElement> _children;

        /// <summary>
        /// Initialized a new instance
        /// </summary>
        /// <param name="nodeIdentifier">The DTS node identifier</param>
        public DtsNode(DtsNodeIdentifier nodeIdentifier)
            : this(nodeIdentifier, null)
        {
        }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="nodeIdentifier">The DTS node identifier</param>
        /// <param name="children">A set of DTS child nodes or properties</param>
        public DtsNode(DtsNodeIdentifier nodeIdentifier, IEnumerable<DtsElement> children)
            : base(nodeIdentifier)
        {
            // Child nodes are copied with this node as their parent; properties are added without
            // copying. A null list gives no children.
            _children = new List<DtsElement>(children?.Select(n => n.WithParent(this)) ?? Enumerable.Empty<DtsElement>());
        }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="dtsNode">Another <see cref="DtsNode"/> instance</param>
        /// <param name="parent"> The parent <see cref="DtsNode"/> of the DtsNode in this function</param>
        public DtsNode(DtsNode dtsNode, DtsNode parent)
            : base(dtsNode.Identifier)
        {
            
            Parent = parent;
            // The whole subtree is copied again so every descendant points at its new parent.
            _children = new List<DtsElement>(dtsNode.Children?.Select(n => n.WithParent(this)) ?? Enumerable.Empty<DtsElement>());
        }

        /// <summary>
        /// Gets the child elements (subnodes and properties) of the node
        /// </summary>
        public IEnumerable<DtsElement> Children => _children;

        /// <summary>
        /// Gets the node's inner nodes
        /// </summary>
        public IEnumerable<DtsNode> Nodes => Children.OfType<DtsNode>();

        /// <summary>
        /// Gets the node's properties
        /// </summary>
        public IEnumerable<DtsProperty> Properties => Children.OfType<DtsProperty>();

        /// <summary>
        /// Gets the parent node
        /// </summary>
        public DtsNode Parent { get; }

        /// <summary>
        /// Gets a child node with specific name
        /// </summary>
        /// <param name="name">Name of the child node</param>
        /// <returns>Child node or null</returns>
        public DtsNode Node(string name)
        {
            // FirstOrDefault returns the first match when names repeat, unlike the path lookups,
            // which throw.
            return Nodes.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Gets a child property with specific name
        /// </summary>
        /// <param name="name">Name of the child node</param>
        /// <returns>Child node or null</returns>
        public DtsProperty Property(string name)
        {
            return Properties.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Adds a new child node
        /// <param name="nodeIdentifier">Identifier of the child node</param>
        /// <returns>Created child node object</returns>
        /// </summary>
        public DtsNode AddNode(DtsNodeIdentifier nodeIdentifier)
        {
            // The copy made by WithParent is what gets stored, so the returned node is the one
            // inside the tree.
            var newNode = (new DtsNode(nodeIdentifier).WithParent(this) as DtsNode);
            _children.Add(newNode);
            return newNode;
        }

        // Bare-bone DTSv1 parser returns string values as is
        /// <summary>
        /// Add a property with a given name and value
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        public void AddProperty(string name, string value)
        {
            // The name goes through the implicit conversion from string, so an invalid property
            // name throws here.
            var newProperty = new DtsProperty(name, DtsValue.CreateString(value));
            _children.Add(newProperty);
        }

        /// <summary>
        /// Add a property with a given name and value
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        public void AddProperty(string name, uint value)
        {
            AddProperty(name, new uint[] { value });
        }

        /// <summary>
        /// Add a property with a given name and value
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        public void AddProperty(string name, uint[] value)
        {
            // Each value is written as lowercase hex cell text, for example 255 becomes "0xff".
            var newProperty = new DtsProperty(name, DtsValue.CreateCellDataArray(value.Select(x => $"0x{x:x}").ToArray()));
            _children.Add(newProperty);
        }

        /// <summary>
        /// The dts specific node identifier 
        /// </summary>
        public new DtsNodeIdentifier Identifier => base.Identifier as DtsNodeIdentifier;
    }
}
