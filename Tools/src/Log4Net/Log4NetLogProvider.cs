/*
 * Adapts Privito's logging interfaces to log4net, with every logger created in one static
 * repository. A log call passes two gates: the provider's LogLevels mask, checked in
 * Log4NetLog.IsEnabled, and log4net's own IsEnabledFor. The constructor sets the root level to
 * All, so the second gate leaves the decision to the mask. Events that get through go to each
 * appender, whose LevelsMatchFilter then picks its own levels. Create the provider first and then
 * add appenders; Reset removes them so a new provider can be set up.
 */
using System;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using Privito.Common.Logging;
using ILog = Privito.Common.Logging.ILog;

namespace Tools.Log4Net
{
    /// <summary>
    /// Hands out Privito loggers over one shared log4net repository. The levels given here decide
    /// which calls reach log4net at all; each appender's filter then picks its own levels.
    /// </summary>
    public class Log4NetLogProvider : ILogProvider
    {
        /// <summary>
        /// One repository for the process, so loggers handed out before a reconfiguration keep
        /// writing to the appenders added after it.
        /// </summary>
        private static readonly Hierarchy _hierarchy = (Hierarchy)log4net.LogManager.CreateRepository("Tools.Log4Net");

        /// <summary>
        /// Mask of the levels this provider lets through; each log gets its own copy in GetLog, so
        /// a later provider's levels leave existing logs unchanged.
        /// </summary>
        private readonly LogLevels _levels;

        public Log4NetLogProvider(LogLevels levels)
        {
            _levels = levels;
            // Set on every construction, so a provider made after Reset has the root at All
            // whatever Reset left there.
            _hierarchy.Root.Level = Level.All;
            _hierarchy.Configured = true;
        }

        public ILoggerRepository Repository => _hierarchy;

        public void AddAppender(AppenderSkeleton appender)
        {
            // Activated before it joins the root, so its layout and file are ready before the
            // first event reaches it.
            appender.ActivateOptions();
            // Attached to the root, so every logger from GetLog, including ones handed out
            // earlier, writes to it.
            _hierarchy.Root.AddAppender(appender);
        }

        /// <summary>
        /// Closes and removes every appender (releasing log files) and clears the renderers, ready
        /// for a new provider.
        /// </summary>
        public static void Reset()
        {
            _hierarchy.ResetConfiguration();
        }

        public ILog GetLog(string key)
        {
            // Each call wraps the repository's logger for the key with the current mask; log4net
            // returns the same logger for the same key.
            return new Log4NetLog(_hierarchy.GetLogger(key), _levels);
        }

        /// <summary>
        /// Folds a log4net level into the LogLevels flag of the band it falls in, so levels between
        /// the named ones still match a filter. Fatal counts as Error, Notice (between Info and
        /// Warn) as Info, and anything under Debug, such as Trace or Verbose, as Trace.
        /// </summary>
        internal static LogLevels ToLogLevels(Level level)
        {
            if (level >= Level.Error) return LogLevels.Error;
            if (level >= Level.Warn) return LogLevels.Warning;
            if (level >= Level.Info) return LogLevels.Info;
            if (level >= Level.Debug) return LogLevels.Debug;
            return LogLevels.Trace;
        }

        private class Log4NetLog : ILog
        {
            private readonly ILogger _logger;
            private readonly LogLevels _levels;

            public Log4NetLog(ILogger logger, LogLevels levels)
            {
                _logger = logger;
                _levels = levels;
            }

            public bool IsErrorEnabled => IsEnabled(LogLevels.Error, Level.Error);
            public bool IsWarnEnabled => IsEnabled(LogLevels.Warning, Level.Warn);
            public bool IsInfoEnabled => IsEnabled(LogLevels.Info, Level.Info);
            public bool IsDebugEnabled => IsEnabled(LogLevels.Debug, Level.Debug);
            public bool IsTraceEnabled => IsEnabled(LogLevels.Trace, Level.Trace);

            /// <summary>
            /// Both gates must pass. With a mask of Error|Debug, IsWarnEnabled is false at the mask
            /// without asking log4net, while IsDebugEnabled still depends on the logger's own level
            /// check.
            /// </summary>
            private bool IsEnabled(LogLevels levels, Level level) => (_levels & levels) != 0 && _logger.IsEnabledFor(level);

            private void Write(LogLevels levels, Level level, object message, Exception exception)
            {
                if (IsEnabled(levels, level))
                {
                    // Passing this wrapper type lets log4net skip its frames when it works out the
                    // caller's location for the layout.
                    _logger.Log(typeof(Log4NetLog), level, message, exception);
                }
            }

            public void Error(object message, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Error, Level.Error, message, null);
            public void Error(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Error, Level.Error, message, exception);
            public void Warn(object message, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Warning, Level.Warn, message, null);
            public void Warn(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Warning, Level.Warn, message, exception);
            public void Info(object message, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Info, Level.Info, message, null);
            public void Info(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Info, Level.Info, message, exception);
            public void Debug(object message, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Debug, Level.Debug, message, null);
            public void Debug(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Debug, Level.Debug, message, exception);
            public void Trace(object message, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Trace, Level.Trace, message, null);
            public void Trace(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0) => Write(LogLevels.Trace, Level.Trace, message, exception);

            // The handler runs only when the level is enabled, so a costly message is never built
            // for nothing.
            public void Debug(Func<string> handler, string memberName = null, string filePath = null, int lineNumber = 0)
            {
                // Write checks IsDebugEnabled again; this outer test is what keeps handler from
                // running.
                if (IsDebugEnabled) Write(LogLevels.Debug, Level.Debug, handler(), null);
            }

            public void Debug(Func<string> handler, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
            {
                if (IsDebugEnabled) Write(LogLevels.Debug, Level.Debug, handler(), exception);
            }

            public void Trace(Func<string> handler, string memberName = null, string filePath = null, int lineNumber = 0)
            {
                if (IsTraceEnabled) Write(LogLevels.Trace, Level.Trace, handler(), null);
            }

            public void Trace(Func<string> handler, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
            {
                if (IsTraceEnabled) Write(LogLevels.Trace, Level.Trace, handler(), exception);
            }
        }
    }
}
