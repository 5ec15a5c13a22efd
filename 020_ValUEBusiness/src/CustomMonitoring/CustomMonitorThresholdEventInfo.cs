using System;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// When a series value went above its threshold, and the value.
    /// </summary>
    public class CustomMonitorThresholdEventInfo
    {
        public CustomMonitorThresholdEventInfo(DateTime time, double value)
        {
            Time = time;
            Value = value;
        }

        public DateTime Time { get; }

        public double Value { get; }
    }
}
