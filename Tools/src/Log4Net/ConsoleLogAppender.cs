/*
 * Writes log4net events to the console in the given pattern, passing only the filter's levels.
 */
using log4net.Appender;
using log4net.Layout;

namespace Tools.Log4Net
{
    public class ConsoleLogAppender : ConsoleAppender
    {
        public ConsoleLogAppender(string pattern, LevelsMatchFilter filter)
        {
            Layout = new PatternLayout(pattern);
            AddFilter(filter);
        }
    }
}
