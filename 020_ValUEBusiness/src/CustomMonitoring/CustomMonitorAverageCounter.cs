/*
 * Keeps a sliding window of the most recent points and reports the mean of their values.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorAverageCounter
    {
        private int _window;
        private LinkedList<CustomMonitorPoint> _samples;

        public CustomMonitorAverageCounter(int window)
        {
            _window = window;
            _samples = new LinkedList<CustomMonitorPoint>();
        }

        public void Add(CustomMonitorPoint sample)
        {
            _samples.AddLast(sample);
            // Oldest points are dropped until at most _window remain. With window 3, adding 1, 2,
            // 3, 4 keeps 2, 3, 4 with mean 3; a window of 0 or less keeps nothing.
            while (_samples.Count > _window)
                _samples.RemoveFirst();
        }

        public void Clear()
        {
            _samples.Clear();
        }

        public double Value
        {
            get
            {
                // An empty window gives NaN instead of an exception; a NaN point makes the average
                // NaN.
                return _samples.Count > 0
                    ? _samples.Average(x => x.Value)
                    : double.NaN;
            }
        }
    }
}
