namespace Privito.Communication
{
    using global::Privito.Common.Logging;

    /// <summary>
    /// Log lookup keyed by name, where the key is the port name so that each port's messages are
    /// kept apart.
    /// </summary>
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

    /// <summary>
    /// Logging through a format callback: the callback is only run when the level is on.
    /// </summary>
    internal static class LogFormatExtensions
    {
        internal static void Debug(this ILog log, System.Action<FormatMessageHandler> handler)
        {
            if (log.IsDebugEnabled)
            {
                handler((format, args) =>
                {
                    var text = string.Format(format, args);
                    log.Debug(text);
                    return text;
                });
            }
        }
    }
}
