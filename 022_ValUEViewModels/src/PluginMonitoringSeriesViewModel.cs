/*
 * Adapts a business monitoring series to ISeries for charting. Read takes one value from the
 * business series on the calling thread. Then, on the UI thread, it appends the point, updates
 * CurrentValue and widens the running minimum and maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Mvvm;
using Privito.Abstractions;
using Privito.Common.Units;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
	public class PluginMonitoringSeriesViewModel : ViewModelBaseExtended, ISeries
	{
		private PluginMonitoringSeries _series;
		private double _currentValue;
		private System.Drawing.Color _color;
		private bool _isActive = true;
	
		public PluginMonitoringSeriesViewModel(PluginMonitoringSeries series)
		{
			_series = series;
			// The range starts at -1 to 1 and only widens, so readings of 3 and 5 give -1 to 5;
			// NaN readings are stored but do not affect the range.
			this.ActualMinValue = -1;
			this.ActualMaxValue = 1;
		}

		public string Title => _series.Title;
		public PluginMonitoringSeries Entity => _series;

		public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
		public double CurrentValue { get => _currentValue; set => SetProperty(ref _currentValue, value); }
		public System.Drawing.Color Color { get => _color; set => SetProperty(ref _color, value); }

		public virtual void Read(DateTime timestamp)
		{
			var value = _series.Read();
			GuiFramework.InvokeUI(() =>
			{
				_series.AddPoint(timestamp, value);
				this.CurrentValue = value;

				if (!double.IsNaN(value))
				{
					this.ActualMinValue = Math.Min(ActualMinValue, value);
					this.ActualMaxValue = Math.Max(ActualMaxValue, value);
				}
			});
		}

		public IEnumerable<IDataPoint> Points	 => _series.Points;

		public double ActualMinValue { get; set; }
		public double ActualMaxValue { get; set; }

		public virtual void Clear()
		{
			_series.Clear();
			// Points is re-raised so bound charts reload it; ActualMinValue and ActualMaxValue are
			// not reset.
			this.RaisePropertyChanged(nameof(Points));
		}

		string ISeries.Title { get => Title; }
	}
}
