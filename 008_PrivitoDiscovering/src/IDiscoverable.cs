/*
 * Node in the discovery tree with a port name, optional name and child nodes.
 */
namespace Privito.Discovering;

public interface IDiscoverable
{
    string PortName { get; }
    string? Name { get; }
    IEnumerable<IDiscoverable> Children { get; }
    bool CanDiscover { get; }

    void Discover();
}
