/*
 * Logger severity levels, ordered from Critical (0) to Debug (4).
 */
namespace Privito.Discovering.Hif {
   public enum RifLoggerSeverity {
      Critical,
      Error,
      Warning,
      Info,
      Debug,
      /// <summary>
      /// dlInfo is an alias that shares Info's value of 3.
      /// </summary>
      dlInfo = Info
   }
}
