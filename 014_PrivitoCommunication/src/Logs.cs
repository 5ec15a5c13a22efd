/*
 * Hands out logs from LogManager by key; Default is shorthand for the log named by DefaultLogName.
 */
namespace Privito.Communication
{
    using global::Privito.Common.Logging;

    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        internal static ILog Default
        {
            get { return LogManager.GetLog(DefaultLogName); }
        }

        internal static ILog Get(string key)
        {
            return LogManager.GetLog(key);
        }
    }
}
