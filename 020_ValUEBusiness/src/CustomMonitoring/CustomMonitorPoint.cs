/*
 * Holds one timed value; NoFormattedValue starts equal to Value, and IsEmpty treats NaN as
 * missing, like the NaN fields written for failed or skipped reads.
 */
using System;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorPoint
    {
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }
        public double NoFormattedValue { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// Leaves Value at 0, so a point made this way is not empty.
        /// </summary>
        public CustomMonitorPoint()
        {
        }

        public CustomMonitorPoint(DateTime timestamp, double value)
        {
            Timestamp = timestamp;
            Value = value;
            NoFormattedValue = value;
        }

        public bool IsEmpty => double.IsNaN(Value);
    }
}
