using Privito.Common.Logging;

namespace Privito.Regs.Logging
{
    /// <summary>
    /// Looks up named loggers, keyed by the default name or a caller-chosen key.
    /// </summary>
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        internal static ILog Default => LogManager.GetLog(DefaultLogName);

        internal static ILog Get(string key) => LogManager.GetLog(key);
    }
}
