/*
 * Immutable timestamp/value pair for IDataPoint consumers; both are set only by the constructor.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Plugins
{
	public class PluginMonitoringPoint : IDataPoint
	{
		public PluginMonitoringPoint(DateTime timestamp, double value)
		{
			Timestamp = timestamp;
			Value = value;
		}

		public DateTime Timestamp { get; }

		public double Value { get; }
	}
}
