/*
 * Hands out the same no-op EmptyLog for every key.
 */
namespace Privito.Common.Logging
{
    public class EmptyLogProvider : ILogProvider
    {
        public ILog GetLog(string key) => EmptyLog.Instance;
    }
}
