using System;
using System.Runtime.CompilerServices;

namespace Privito.Common.Logging
{
    /// <summary>
    /// No-op logger: every level reports disabled and every write call discards its arguments, so
    /// callers can log unconditionally without a configured provider.
    /// </summary>
    public class EmptyLog : ILog
    {
        /// <summary>
        /// Private so that the shared Instance is the only object of this type.
        /// </summary>
        private EmptyLog()
        {
        }

        /// <summary>
        /// Single shared instance; holding no state, it can be handed out to any number of callers.
        /// </summary>
        public static readonly EmptyLog Instance = new EmptyLog();
        
        /// <summary>
        /// Gets a value indicating whether logging is enabled for this level.
        /// </summary>
        /// <value>
        /// The is error enabled.
        /// </value>
        public bool IsErrorEnabled => false;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for this level.
        /// </summary>
        /// <value>
        /// The is warn enabled.
        /// </value>
        public bool IsWarnEnabled => false;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for this level.
        /// </summary>
        /// <value>
        /// The is information enabled.
        /// </value>
        public bool IsInfoEnabled => false;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for this level.
        /// </summary>
        /// <value>
        /// The is debug enabled.
        /// </value>
        public bool IsDebugEnabled => false;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for this level.
        /// </summary>
        /// <value>
        /// The is trace enabled.
        /// </value>
        public bool IsTraceEnabled => false;

        /// <summary>
        /// Caller info parameters here have no Caller attributes, so callers get null and zero
        /// unless they pass values.
        /// </summary>
        public void Error(object message, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Error(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Warn(object message, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Warn(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Info(object message, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Info(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Debug(object message, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Debug(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
        {
        }

        /// <summary>
        /// The handler is never invoked, so any cost of building the message is skipped entirely.
        /// </summary>
        public void Debug(Func<string> handler, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
        }

        public void Debug(Func<string> handler, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
        }

        public void Trace(object message, string memberName = null, string filePath = null, int lineNumber = 0)
        {

        }

        public void Trace(object message, Exception exception, string memberName = null, string filePath = null, int lineNumber = 0)
        {
        }

        /// <summary>
        /// Same as the Debug handler overload: the delegate is not called.
        /// </summary>
        public void Trace(Func<string> handler, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
        }

        public void Trace(Func<string> handler, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
        }
    }
}
