/*
 * Returns named logs from LogManager; Default looks up the log named "Default" on every access.
 */
using Privito.Common.Logging;

namespace Privito.Helpers {
  public static class Log {
    private const string DefaultLogName = "Default";
    public static ILog Default => LogManager.GetLog(DefaultLogName);

    public static ILog Get(string key) {
      return LogManager.GetLog(key);
    }
  }
}
