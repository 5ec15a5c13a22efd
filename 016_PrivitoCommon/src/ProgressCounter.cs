/*
 * Turns a count of finished steps into a percentage and reports it through Progress on each
 * Increment, e.g. total 4 reports 25, 50, 75, 100.
 */
using System;

namespace Privito.Common
{
  public class ProgressCounter
  {
    protected Progress _progress;
    protected int _total;
    protected int _counter;

    public ProgressCounter(Progress progress, int total)
    {
      _progress = progress;
      _total = total;
      _counter = 0;
    }

    public void Increment()
    {
      _counter++;
      // The int cast truncates, so total 3 reports 33, 66, 100.
      var percent = ((double)_counter / _total) * 100;
      _progress.Report((int)percent);
    }
  }
}
