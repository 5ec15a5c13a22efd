/*
 * Named log lookup for the view models, plus extensions that format a message only when its level
 * is enabled.
 */
using Privito.Common.Logging;

namespace ValUE.ViewModels
{
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        /// <summary>
        /// Fetched from LogManager on each access.
        /// </summary>
        internal static ILog Default => LogManager.GetLog(DefaultLogName);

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
                // The handler receives a formatter that builds the text with string.Format, logs
                // it and returns it: handler(m => m("{0} bytes", 5)) logs "5 bytes".
                handler((format, args) =>
                {
                    var text = string.Format(format, args);
                    log.Debug(text);
                    return text;
                });
            }
        }

        internal static void Error(this ILog log, System.Action<FormatMessageHandler> handler, System.Exception exception)
        {
            if (log.IsErrorEnabled)
            {
                // Same pattern as Debug, with the exception attached to the logged entry.
                handler((format, args) =>
                {
                    var text = string.Format(format, args);
                    log.Error(text, exception);
                    return text;
                });
            }
        }
    }
}
