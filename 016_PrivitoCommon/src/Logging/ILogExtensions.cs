/*
 * Adds convenience logging to ILog. There is callback-based formatting that runs only when its
 * level is on, and a conditional info call that passes on the caller's location. Stopwatch helpers
 * trace a start and a stop with the elapsed time, and they name the calling method by inspecting
 * the stack.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Privito.Common.Logging
{
    public static class ILogExtensions
    {
        /// <summary>
        /// Logging through a format callback: the callback runs only when the level is on, and the
        /// handler it gets formats like string.Format and writes the text.
        /// </summary>
        public static void Debug(this ILog log, Action<FormatMessageHandler> handler)
        {
            if (log.IsDebugEnabled)
                handler((format, args) => Write(format, args, text => log.Debug(text)));
        }

        public static void Info(this ILog log, Action<FormatMessageHandler> handler)
        {
            if (log.IsInfoEnabled)
                handler((format, args) => Write(format, args, text => log.Info(text)));
        }

        public static void Warn(this ILog log, Action<FormatMessageHandler> handler, Exception exception)
        {
            if (log.IsWarnEnabled)
                handler((format, args) => Write(format, args, text => log.Warn(text, exception)));
        }

        public static void Error(this ILog log, Action<FormatMessageHandler> handler, Exception exception)
        {
            if (log.IsErrorEnabled)
                handler((format, args) => Write(format, args, text => log.Error(text, exception)));
        }

        private static string Write(string format, object[] args, Action<string> write)
        {
            // string.Format throws FormatException when the placeholders and args do not match;
            // this happens after the level check has already passed.
            var text = string.Format(format, args);
            write(text);
            return text;
        }

        /// <summary>
        /// Log info message if condition is true
        /// Avoids logging unnecessary multiple times in cycles
        /// </summary>
        public static void InfoIf(this ILog log, bool condition, object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            // Caller information is forwarded explicitly, so the log records the site that called
            // InfoIf rather than this method.
            if (condition)
                log.Info(message, memberName, filePath, lineNumber);
        }

        public static void LogStartStopwatch(this ILog log, out Stopwatch sw)
        {
            // Depth 1 accounts for this public method, so the name that gets logged is that of its
            // caller.
            LogStartStopwatchInternal(log, 1, out sw, string.Empty);
        }

        public static void LogEndStopwatch(this ILog log, Stopwatch sw)
        {
            LogStopStopwatchInternal(log, 1, sw, string.Empty);
        }

        public static void LogStartStopwatch(this ILog log, out Stopwatch sw, string message)
        {
            LogStartStopwatchInternal(log, 1, out sw, message);
        }

        public static void LogStopStopwatch(this ILog log, Stopwatch sw, string message)
        {
            LogStopStopwatchInternal(log, 1, sw, message);
        }

        private static void LogStartStopwatchInternal(this ILog log, int stackDepth, out Stopwatch sw, string message)
        {
            sw = new Stopwatch();
            sw.Start();
            // The stopwatch starts before the trace call, so the time spent writing the trace
            // counts toward the measurement.
            log.Trace($"{message} Start in {GetCallerName(stackDepth + 1)}");
        }

        private static void LogStopStopwatchInternal(this ILog log, int stackDepth, Stopwatch sw, string message)
        {
            sw.Stop();
            // Elapsed time is read after Stop, in whole milliseconds.
            log.Trace($"{message} Stop in {GetCallerName(stackDepth + 1)}. Took {sw.ElapsedMilliseconds} ms");
        }

        private static string GetCallerName(int stackDepth)
        {
            // The extra 1 skips GetCallerName itself. From LogStartStopwatch, depth 1 becomes 2 in
            // the internal method and frame 3 here. Frames 0 to 3 are GetCallerName, the internal
            // method, the public method and its caller.
            var frame = new StackFrame(stackDepth + 1, true);
            var method = frame.GetMethod();
            return $"{method.DeclaringType}.{method.Name}()";
        }
    }

}
