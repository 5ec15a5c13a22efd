using System;
using System.Threading;

namespace Privito.Common.Threading
{
  /// <summary>
  /// This class works like a timer, but will only fire the callback after the callback has returned.
  /// </summary>
  public class NonoverlayTimer
  {
    private Action _action;
    private Timer _timer;
    private bool _active;

    public int Interval { get; set; }

    public NonoverlayTimer(Action action, int interval)
    {
      _action = action;
      // Created stopped; each tick is one-shot and rescheduled only after the action returns, so
      // runs never overlap.
      _timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
      Interval = interval;
    }

    public bool IsRunning
    {
      get { return _active; }
    }

    public void Start()
    {
      _active = true;
      // Fires immediately on start.
      _timer.Change(0, Timeout.Infinite);
    }

    public void Stop()
    {
      // Only clears the flag; an action already running completes, and the next tick then disables
      // the timer.
      _active = false;
    }

    private void TimerCallback(object args)
    {
      if (_active)
      {
        // An exception here escapes on a thread-pool thread and the timer is never rescheduled.
        _action.Invoke();
        _timer.Change(Interval, Timeout.Infinite);
      }
      else
        _timer.Change(Timeout.Infinite, Timeout.Infinite);
    }
  }
}
