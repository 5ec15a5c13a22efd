using Privito.Common.Logging;

namespace ValUE.ViewModels
{
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        internal static ILog Default => LogManager.GetLog(DefaultLogName);

        internal static ILog Get(string key)
        {
            return LogManager.GetLog(key);
        }
    }
}
