using System;
using log4net.Core;
using log4net.Filter;
using Privito.Common.Logging;

namespace Tools.Log4Net
{
    /// <summary>
    /// Lets through only the events whose level is one of the given levels (the level letters of
    /// the command line), so e.g. "ed" logs errors and debug but not warnings.
    /// </summary>
    public class LevelsMatchFilter : FilterSkeleton
    {
        private readonly LogLevels _levels;

        public LevelsMatchFilter(LogLevels levels)
        {
            _levels = levels;
        }

        public override FilterDecision Decide(LoggingEvent loggingEvent)
        {
            var level = Log4NetLogProvider.ToLogLevels(loggingEvent.Level);
            return Accept(level, loggingEvent.MessageObject, loggingEvent.ExceptionObject) ? FilterDecision.Accept : FilterDecision.Deny;
        }

        public virtual bool Accept(LogLevels level, object message, Exception exception)
        {
            return (_levels & level) != 0;
        }
    }
}
