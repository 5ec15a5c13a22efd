/*
 * Builds a device tree by walking a filesystem driver recursively from "/", reading every property
 * file's bytes at each path before descending into each child directory, and wrapping each level
 * in a DtNodeFs. The walk is deferred to the first read of Root and then runs once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privito.DeviceTree
{
    /// <summary>
    /// A FileSystem based implementation of the device tree
    /// </summary>
    public class FileSystemDeviceTree : IDeviceTree
    {
        private readonly IFileSystem _fsDriver;
        private readonly Lazy<IDtNode> _root;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="fsDriver">A filesystem driver</param>
        public FileSystemDeviceTree(IFileSystem fsDriver)
        {
            _fsDriver = fsDriver;
            // The default Lazy mode runs the walk once even under concurrent reads, and a driver
            // exception thrown here is cached and rethrown on later reads of Root.
            _root = new Lazy<IDtNode>(() => GetNode("/"));
        }

        /// <summary>
        /// Creates a new instance with default filesystem driver
        /// </summary>
        public FileSystemDeviceTree()
            : this(new DtFileSystemDecorator())
        {
        }

        #region IDeviceTree
        /// <summary>
        /// Gets the hardware description root node
        /// </summary>
        public IDtNode Root { get => _root.Value; }
        #endregion

        IDtNode GetNode(string path)
        {
            var nodes = new List<IDtNode>();
            var properties = new List<IDtProperty>();
            var propNames = _fsDriver.GetProperties(path);
            foreach (var propName in propNames)
            {
                var propPath = MakePropertyPath(path, propName);
                var bytes = _fsDriver.GetBytes(propPath);
                properties.Add(CreateProperty(propName, bytes));
            }

            var nodeNames = _fsDriver.GetNodes(path);
            foreach (var nodeName in nodeNames)
            {
                var nodePath = MakeNodePath(path, nodeName);
                nodes.Add(GetNode(nodePath));
            }
            // The last non-empty path segment names the node, so "/soc/uart@1000" gives
            // "uart@1000"; "/" has no segments, LastOrDefault yields null, and the root is named
            // "/".
            string nodeDisplayName = (path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()) ?? "/";
            var retVal = new DtNodeFs(nodeDisplayName, properties, nodes);
            return retVal;
        }

        private static string MakePropertyPath(string basePath, string propName)
        {
            // A separator is added only when missing, so "/" plus "model" gives "/model" and
            // "/soc" plus "model" gives "/soc/model".
            return (basePath.EndsWith("/")
                ? basePath
                : basePath + "/") + propName;
        }

        private static string MakeNodePath(string basePath, string nodeName)
        {
            return (basePath.EndsWith("/")
                ? basePath
                : basePath + "/") + nodeName;
        }

        private IDtProperty CreateProperty(string name, byte[] rawBytes)
        {
            return new DtPropertyFs(name, rawBytes);
        }
    }
}
