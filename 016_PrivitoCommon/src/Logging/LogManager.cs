/*
 * Global access point that hands out logs from a replaceable provider.
 */
namespace Privito.Common.Logging
{
    public static class LogManager
    {
        /// <summary>
        /// Starts with the no-op provider so GetLog works before Configure is called.
        /// </summary>
        private static ILogProvider _provider = new EmptyLogProvider();

        /// <summary>
        /// Gets the current provider.
        /// </summary>
        public static ILogProvider Provider
        {
            get { return _provider; }
        }

        public static ILog GetLog(string key)
        {
            // Asks the current provider on every call. Logs fetched before Configure still come
            // from the old provider.
            return _provider.GetLog(key);
        }

        public static void Configure(ILogProvider provider)
        {
            _provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
    }
}
