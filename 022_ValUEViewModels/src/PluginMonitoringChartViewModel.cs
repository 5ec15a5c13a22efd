/*
 * Holds one chart for a plugin action group, with one series per reader action. YMin and YMax come
 * from the group's metadata; when they are null, YMinChart and YMaxChart fall back to the smallest
 * ActualMinValue and the largest ActualMaxValue across the series. Read samples every series at
 * one timestamp, then re-raises the two chart bounds on the UI thread. Row and Col place the chart
 * in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Mvvm;
using Privito.Common.Units.Optics;
using System.Collections.ObjectModel;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
	public class PluginMonitoringChartViewModel : ViewModelBaseExtended
	{
		private ObservableCollection<PluginMonitoringSeriesViewModel> _series;
		private bool _logarithmic;
		private double? _yMin;
		private double? _yMax;
		private byte _row;
		private byte _col;
		private bool _isExpanded = true;

		public PluginMonitoringChartViewModel(PluginActionGroup group, IEnumerable<PluginAction> readers)
		{
			this.Title = group.Name;
			this.Series = new ObservableCollection<PluginMonitoringSeriesViewModel>(readers.Select(x => new PluginMonitoringSeriesViewModel(new PluginMonitoringSeries(x))));
			this.YMin = group.Definition.Metadata.GetOrDefault<double?>("YMin");
			this.YMax = group.Definition.Metadata.GetOrDefault<double?>("YMax");
		}

		public string Title { get; }

		public ObservableCollection<PluginMonitoringSeriesViewModel> Series { get => _series; protected set => SetProperty(ref _series, value); }

		public bool Logarithmic { get => _logarithmic; set => SetProperty(ref _logarithmic, value); }

		public double? YMin
		{
			get => _yMin;
			set
			{
				// YMinChart is notified on every assignment, whether or not SetProperty found a
				// change.
				SetProperty(ref _yMin, value);
				this.RaisePropertyChanged(nameof(YMinChart));
			}
		}

		public double? YMax
		{
			get => _yMax;
			set
			{
				SetProperty(ref _yMax, value);
				this.RaisePropertyChanged(nameof(YMaxChart));
			}
		}

		/// <summary>
		/// Example: with YMax null and series maxima of 1 and 7.5 this gives 7.5; with YMax set to
		/// 10 it gives 10, whatever the data.
		/// </summary>
		public double YMaxChart => YMax.HasValue ? YMax.Value : this.Series.Max(x => x.ActualMaxValue);
		public double YMinChart => YMin.HasValue ? YMin.Value : this.Series.Min(x => x.ActualMinValue);

		public byte Row { get => _row; set => SetProperty(ref _row, value); }
		public byte Col { get => _col; set => SetProperty(ref _col, value); }

		public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }

		public void Clear()
		{
			foreach (var series in this.Series)
			{
				// Each series is cleared through the UI dispatcher, so its points change on the UI
				// thread.
				GuiFramework.InvokeUI(() => series.Clear());
			}
		}

		public void Read(DateTime timestamp)
		{
			foreach (var series in this.Series)
			{
				series.Read(timestamp);
			}

			GuiFramework.InvokeUI(() =>
			{
				this.RaisePropertyChanged(nameof(YMinChart));
				this.RaisePropertyChanged(nameof(YMaxChart));
			});
		}
	}
}
