/*
 * One timestamped double value, exposed through two read-only properties.
 */
using System;

namespace Privito.Abstractions
{
    public interface IDataPoint
    {
        DateTime Timestamp { get; }
        double Value { get; }
    }
}
