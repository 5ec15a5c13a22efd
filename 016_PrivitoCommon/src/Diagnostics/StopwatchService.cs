/*
 * Creates already-running stopwatches behind the IStopwatch interface by wrapping
 * System.Diagnostics.Stopwatch.
 */
using System;

namespace Privito.Common.Diagnostics
{
  public class StopwatchService : IStopwatchService
  {
    public IStopwatch StartNew()
    {
      return new StopwatchImpl(System.Diagnostics.Stopwatch.StartNew());
    }

    /// <summary>
    /// Thin wrapper that passes elapsed time and Stop through to the wrapped stopwatch.
    /// </summary>
    private class StopwatchImpl : IStopwatch
    {
      public StopwatchImpl(System.Diagnostics.Stopwatch sw)
      {
        _sw = sw ?? throw new ArgumentNullException(nameof(sw));
      }

      public long ElapsedMilliseconds
      {
        get { return _sw.ElapsedMilliseconds; }
      }

      public void Stop()
      {
        _sw.Stop();
      }

      private System.Diagnostics.Stopwatch _sw;
    }
  }
}
