using System;

namespace Privito.Common.Logging
{
    /// <summary>
    /// Log levels as flags, so a set such as Error | Warning can be chosen (letters e w i d t, n for
    /// none).
    /// </summary>
    [Flags]
    public enum LogLevels
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Info = 4,
        Debug = 8,
        Trace = 16,
        All = Error | Warning | Info | Debug | Trace
    }
}
