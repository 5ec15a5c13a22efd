using log4net.Appender;
using log4net.Layout;

namespace Tools.Log4Net
{
    /// <summary>
    /// Appends to a file that rolls over by size: the full file is renamed to path.1 (older ones
    /// move up) and at most the given number of backups is kept.
    /// </summary>
    public class FileLogAppender : RollingFileAppender
    {
        public const int DefaultMaxSizeMb = 10;
        public const int DefaultBackups = 10;

        public FileLogAppender(string path, LevelsMatchFilter filter)
            : this(path, DefaultMaxSizeMb, DefaultBackups, filter)
        {
        }

        public FileLogAppender(string path, int maxSizeMb, int backups, LevelsMatchFilter filter)
        {
            File = path;
            AppendToFile = true;
            RollingStyle = RollingMode.Size;
            MaximumFileSize = maxSizeMb + "MB";
            MaxSizeRollBackups = backups;
            StaticLogFileName = true;
            Layout = new PatternLayout(LogPatterns.File);
            AddFilter(filter);
        }
    }
}
