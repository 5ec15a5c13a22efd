/*
 * Top of the discovery tree: a named root holding discoverable children that can run discovery.
 */
namespace Privito.Discovering;

public interface IDiscoveryRoot
{
    string Name { get; }
    IEnumerable<IDiscoverable> Children { get; }

    void Discover();
}
