/*
 * The logging contract that code writes to: five levels from Error to Trace, each with an enabled
 * flag and message overloads with and without an exception. Every write method ends in three
 * optional caller-info parameters that the compiler fills in at the call site. Debug and Trace
 * also accept a Func<string> in place of a message object.
 */
using System;
using System.Runtime.CompilerServices;

namespace Privito.Common.Logging
{
    /// <summary>
    /// Logger contract. The caller info attributes sit here, so calls through the interface carry
    /// the caller's member, file and line.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Lets a caller test a level before doing costly work to build a message.
        /// </summary>
        bool IsErrorEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsTraceEnabled { get; }

        /// <summary>
        /// Leave memberName, filePath and lineNumber out. Passing them explicitly replaces the
        /// compiler's values, and a helper that wraps these calls records its own location unless
        /// it forwards its own caller's values.
        /// </summary>
        void Error(object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Error(object message, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Warn(object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Warn(object message, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Info(object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Info(object message, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Debug(object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Debug(object message, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        /// <summary>
        /// The handler form lets a delegate produce the message text instead of the call site, and
        /// it is offered only for the two most verbose levels.
        /// </summary>
        void Debug(Func<string> handler, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Debug(Func<string> handler, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Trace(object message, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Trace(object message, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Trace(Func<string> handler, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        void Trace(Func<string> handler, Exception exception, [CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
    }
}
