/*
 * Gives this assembly named loggers from the shared log manager, plus a fixed default one.
 */
using Privito.Common.Logging;

namespace Privito.Discovering
{
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        internal static ILog Default => LogManager.GetLog(DefaultLogName);

        internal static ILog Get(string key) => LogManager.GetLog(key);
    }
}
