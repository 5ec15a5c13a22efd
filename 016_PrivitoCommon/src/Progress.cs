using System;
using System.Collections.Generic;

namespace Privito.Common
{
  /// <summary>
  /// This class provides progress notifications.
  /// </summary>
  public class Progress
  {
    /// <summary>
    /// Listeners are called in registration order; the list is not synchronized, so adding while
    /// Report runs on another thread can throw.
    /// </summary>
    List<Action<int, string>> _listeners;

    /// <summary>
    /// Creates a new instance of the Progress class.
    /// </summary>
    public Progress(params Action<int, string>[] listeners)
    {
      _listeners = new List<Action<int, string>>(listeners);
    }

    /// <summary>
    /// Registers a new listener to receive progress messages.
    /// </summary>
    /// <param name="listener">The listener that will receive progress messages.</param>
    public void AddListener(Action<int, string> listener)
    {
      _listeners.Add(listener);
    }

    /// <summary>
    /// Reports progress to all registered listeners.
    /// </summary>
    /// <param name="progress">The total progress in a range of 0-100.</param>
    public virtual void Report(int progress, string step = null)
    {
      foreach (var listener in _listeners)
        listener(progress, step);
    }
  }
}
