/*
 * Immutable record of one log entry: its level, message and optional exception.
 */
using System;

namespace Privito.Common.Logging
{
    public class LogEvent
    {
        public LogEvent(string level, string message, Exception exception)
        {
            Level = level;
            Message = message;
            Exception = exception;
        }

        public string Level { get; }
        public string Message { get; }
        public Exception Exception { get; }

        public override string ToString()
        {
            // With no exception the text ends in a space; level Info with message x gives "[Info]
            // x ".
            return $"[{Level}] {Message} {Exception?.Message}";
        }
    }
}
