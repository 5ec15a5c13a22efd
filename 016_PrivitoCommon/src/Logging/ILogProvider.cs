/*
 * Hands out ILog instances looked up by a string key.
 */
namespace Privito.Common.Logging
{
    public interface ILogProvider
    {
        ILog GetLog(string key);
    }
}
