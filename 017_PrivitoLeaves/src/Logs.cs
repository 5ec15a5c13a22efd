/*
 * Wraps LogManager lookups: Default fetches the log named "Default" anew on each access, and Get
 * fetches any log by key.
 */
using Privito.Common.Logging;

namespace Privito.Leaves
{
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";
        internal static ILog Default
        {
            get
            {
                return LogManager.GetLog(DefaultLogName);
            }
        }

        internal static ILog Get(string key)
        {
            return LogManager.GetLog(key);
        }
    }
}
