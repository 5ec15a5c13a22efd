using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using ValUE.Common.Logging;
using Privito.Abstractions;

namespace ValUE.Business.Plugins
{
	/// <summary>
	/// Represents a measurement display plot.
	/// </summary>
	public class PluginMonitoringSeries
	{
		public PluginMonitoringSeries(PluginAction action)
		{
			Reader = action;
			Points = new PluginMonitoringPointCollection();
		}

		/// <summary>
		/// Gets the monitoring series title.
		/// </summary>
		public string Title => Reader.Title;

		/// <summary>
		/// Gets the measurement action.
		/// </summary>
		public PluginAction Reader { get; }

		/// <summary>
		/// Gets the collection of data points.
		/// </summary>
		public PluginMonitoringPointCollection Points { get; }

		/// <summary>
		/// Executes the action and returns its return value, or NaN in case of error.
		/// </summary>
		public double Read()
		{
			var value = double.NaN;
			try
			{
				Reader.Execute();
				// The cast throws if ReturnValue is not a boxed double; that is caught below and
				// yields NaN.
				value = (Reader.ExecutionError == null) ? (double)Reader.ReturnValue : double.NaN;
			}
			catch (Exception ex)
			{
				Logs.Default.Error("Failed to read data.", ex);
			}

			return value;
		}

		public void AddPoint(DateTime timestamp, double value)
		{
			Points.AddLast(new PluginMonitoringPoint(timestamp, value));
			// Listeners are told about each point as it is added; Clear instead raises a Reset.
			Points.RaiseNotification(NotifyCollectionChangedAction.Add);
		}

		public void Clear()
		{
			Points.Clear();
			Points.RaiseNotification(NotifyCollectionChangedAction.Reset);
		}
	}
}
