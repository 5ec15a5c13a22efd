using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Privito.Common;
using Privito.Communication;

namespace Privito.DeviceTree
{
    /// <summary>
    /// A simple proxy implementation of the <see cref="IFileSystem"/> which allows running it locally
    /// </summary>
    public class DtFileSystemDecorator : IFileSystem
    {
        /// <summary>
        /// Root folder that every node and property path is resolved against.
        /// </summary>
        private readonly string _basePath;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="basePath">Base path to choose different /proc/device-tree folders</param>
        public DtFileSystemDecorator(string basePath)
        {
            _basePath = basePath;
        }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public DtFileSystemDecorator()
            : this("/proc/device-tree/")
        {
        }

        /// <summary>
        /// Returns names of inner nodes at given <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path to parent node</param>
        /// <returns>Names of the inner nodes</returns>
        public IEnumerable<string> GetNodes(string path)
        {
            // Each subdirectory is a child node; only its last path segment is returned as the
            // name.
            return Directory
                .EnumerateDirectories(MakePath(_basePath, path))
                .Select(i => Path.GetFileName(i));
        }

        /// <summary>
        /// Returns names of properties at given <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path to parent node</param>
        /// <returns>Names of nodes properties</returns>
        public IEnumerable<string> GetProperties(string path)
        {
            // Each plain file is a property whose contents are the raw value.
            return Directory
                .EnumerateFiles(MakePath(_basePath, path))
                .Select(i => Path.GetFileName(i));
        }

        /// <summary>
        /// Returns bytes of property at given <paramref name="path"/>
        /// </summary>
        /// <param name="path">Path to property file</param>
        /// <returns>Bytes of the property</returns>
        public byte[] GetBytes(string path)
        {
            var filePath = MakePath(_basePath, path);
            // Checked up front so the exception names the full mapped path rather than failing
            // later.
            if (!File.Exists(filePath))
                throw new FileNotFoundException("Property fs mapped file not found.", filePath);
            return File.ReadAllBytes(filePath);
        }

        private string MakePath(string basePath, string path)
        {
            string retVal = basePath;
            // The path "/" maps to the base folder itself, or to "/" when no base is set.
            if (path == "/")
            {
                if (String.IsNullOrEmpty(_basePath))
                {
                    retVal = path;
                }
            }
            else if (path.StartsWith("/"))
            {
                // The leading slash is trimmed because Path.Combine would otherwise discard the
                // base and return the absolute path alone.
                retVal = Path.Combine(_basePath, path.TrimStart("/"));
            }
            else
            {
                retVal = Path.Combine(_basePath, path);
            }
            return retVal;
        }
    }
}
