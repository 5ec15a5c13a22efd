/*
 * Defines the read-only shape of a device tree, a root node whose nodes carry named properties and
 * child nodes with parent links. Each property value is offered as raw text, bytes, string or
 * fixed-width numbers. A separate interface reads node names, property names and raw bytes by
 * string path.
 */
using Privito.DeviceTree.Dts;
using System.Collections.Generic;

namespace Privito.DeviceTree
{
    public interface IFileSystem
    {
        IEnumerable<string> GetNodes(string path);
        IEnumerable<string> GetProperties(string path);
        byte[] GetBytes(string path);
    }

    public interface IDeviceTree
    {
        IDtNode Root { get; }
    }

    public interface IDtNode
    {
        string Name { get; }
        IDtNode Parent { get; }
        IEnumerable<IDtProperty> Properties { get; }
        IEnumerable<IDtNode> Nodes { get; }
    }

    public interface IDtProperty
    {
        string Name { get; }
        string ValueRawString { get; }
        byte[] ValueAsBytes { get; }
        uint ValueAsUint { get; }
        byte ValueAsByte { get; }
        ushort ValueAsUShort { get; }
        string ValueAsString { get; }
    }
}
