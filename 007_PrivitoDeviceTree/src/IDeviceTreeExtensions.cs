using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides class to which extends functionality related to the <see cref="IDeviceTree" /> class.
    /// </summary>
    public static class  IDeviceTreeExtensions
    {
        /// <summary>
        /// Returns the full path of the node in the device tree
        /// </summary>
        /// <param name="node">The node of which to get the path</param>
        /// <returns>The full path of the node</returns>
        public static string FullPath(this IDtNode node)
        {
            // The root has no parent and contributes nothing, so a child of the root yields
            // "/name" and deeper nodes "/a/b".
            if (node.Parent == null)
            {
                return String.Empty;
            }
            return FullPath(node.Parent) + "/" + node.Name;
        }

        /// <summary>
        /// Returns the property node at a given path from this node
        /// </summary>
        /// <param name="node">Starting node</param>
        /// <param name="path">Path to the property to search</param>
        /// <returns>Found node or null, if not found</returns>
        public static IDtProperty Property(this IDtNode node, string path)
        {
            // Every segment but the last names a node; the last names the property.
            return FindProperty(node, path);
        }

        /// <summary>
        /// Returns the node at a given path from this node
        /// </summary>
        /// <param name="node">Starting node</param>
        /// <param name="path">Path to the node to search</param>
        /// <returns>Found node or null, if not found</returns>
        public static IDtNode Node(this IDtNode node, string path)
        {
            return FindNode(node, path);
        }

        /// <summary>
        /// Returns a set of node, which are children to this one and were selected by the given name.
        /// </summary>
        /// <param name="node">Parent node</param>
        /// <param name="name">Name to search for</param>
        /// <returns>Set of sub nodes matching the specified criteria</returns>
        public static IEnumerable<IDtNode> Nodes(this IDtNode node, string name)
        {
            // Names are compared exactly, so "cpu@0" matches only the full name including the unit
            // address.
            return node.Nodes.Where(x => x.Name == name);
        }

        /// <summary>
        /// Returns a set of node, which are children to this one and were selected by the given predicate.
        /// </summary>
        /// <param name="node">Parent node</param>
        /// <param name="predicate">Filter to be applied to the set of inner nodes</param>
        /// <returns>Set of sub nodes matching the specified criteria</returns>
        public static IEnumerable<IDtNode> Nodes(this IDtNode node, Func<IDtNode, bool> predicate)
        {
            return node.Nodes.Where(predicate);
        }

        /// <summary>
        /// Tells if the value of the property can be interpreted as sequence of ASCII characters
        /// </summary>
        /// <param name="property">The property to check</param>
        /// <returns>True if the property value looks like a string, false otherwise</returns>
        public static bool LooksLikeString(this IDtProperty property)
        {
            byte[] value = property.ValueAsBytes;
            // A string value must be NUL terminated; an empty value is never treated as a string.
            if (value.Length > 0 && value[value.Length - 1] == 0)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    var c = value[i];
                    // Only printable ASCII from 32 to 126 and NUL separators are allowed.
                    if (c != 0 && (c < 32 || c > 126))
                        return false;
                    else if (i > 0 && c == 0 && value[i - 1] == 0)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells if the value of the property can be interpreted as sequence of 32 bits unsigned words
        /// </summary>
        /// <param name="property">The property to check</param>
        /// <returns>True if the property value looks like uints, false otherwise</returns>
        public static bool LooksLikeUints(this IDtProperty property)
        {
            // Only the length is tested, so any value of 0, 4, 8 and so on bytes counts, including
            // an empty one.
            return (property.ValueAsBytes.Length % 4) == 0;
        }

        #region Private methods

        private static IDtProperty FindProperty(IDtNode node, string path)
        {
            // Empty segments are dropped, so leading, trailing or doubled slashes are ignored; an
            // empty path returns null.
            string[] parts = path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var current = node;
            for (int i = 0; i < parts.Length; i++)
            {
                if (current == null)
                {
                    return null;
                }

                var part = parts[i];

                // Last - property
                if (i == parts.Length - 1)
                {
                    // SingleOrDefault throws when two properties share the name instead of picking
                    // one.
                    return current.Properties.SingleOrDefault(x => x.Name == part);
                }
                // Other parts - nodes
                else
                {
                    // A missing node makes current null, and the next iteration returns null.
                    current = current.Nodes.SingleOrDefault(x => x.Name == part);
                }
            }
            return null;
        }

        private static IDtNode FindNode(IDtNode node, string path)
        {
            // An empty path or "/" gives no segments and returns null, not the starting node.
            string[] parts = path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var current = node;
            for (int i = 0; i < parts.Length; i++)
            {
                if (current == null)
                {
                    return null;
                }

                var part = parts[i];
                // SingleOrDefault throws when two children share the name.
                current = current.Nodes.SingleOrDefault(x => x.Name == part);

                if (i == parts.Length - 1)
                {
                    return current;
                }
            }
            return null;
        }

        #endregion
    }
}
