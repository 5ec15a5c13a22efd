/*
 * Read-only configuration lookup: a string indexer returns the value stored for a key.
 */
namespace Privito.Discovering
{
    public interface IConfig
    {
        string this[string key] { get; }
    }
}
