using System;
using System.Globalization;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// One column of a data monitoring log line: its name and the value of this sample.
    /// </summary>
    public class DataMonitorField
    {
        public DataMonitorField(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        /// <summary>
        /// The value as written to the log: empty for null, time stamps with milliseconds,
        /// numbers in invariant culture.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                switch (Value)
                {
                    case null:
                        return string.Empty;
                    case DateTime time:
                        return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    case IFormattable formattable:
                        return formattable.ToString(null, CultureInfo.InvariantCulture);
                    default:
                        return Value.ToString();
                }
            }
        }

        public override string ToString() => $"{Name}={FormattedValue}";
    }
}
