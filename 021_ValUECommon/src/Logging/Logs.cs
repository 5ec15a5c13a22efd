using Privito.Common.Logging;

namespace ValUE.Common.Logging
{
    /// <summary>
    /// Provides access to logs.
    /// </summary>
    public class Logs
    {
        #region constants

        /// <summary>
        /// Name under which the default log is requested from LogManager.
        /// </summary>
        public const string DefaultLogName = "Default";

        #endregion constants

        #region public members

        /// <summary>
        /// Gets the default log.
        /// </summary>
        public static ILog Default
        {
            // The log is fetched from LogManager on every access rather than cached in this class.
            get { return LogManager.GetLog(DefaultLogName); }
        }

        /// <summary>
        /// Returns the log index by key.
        /// </summary>
        /// <param name="key">The log key.</param>
        /// <returns>The coresponding log instance object.</returns>
        public static ILog Get(string key)
        {
            // The key is passed straight through, so Get with DefaultLogName returns the same log
            // as Default.
            return LogManager.GetLog(key);
        }

        #endregion public members
    }
}
