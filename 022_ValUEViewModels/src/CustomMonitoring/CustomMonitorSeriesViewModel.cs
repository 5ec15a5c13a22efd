/*
 * Wraps one monitored series for a chart and turns raw readings into plotted values. Points
 * replayed from stored data by HandlePoints and points arriving live through AddPoint pass through
 * the same steps: ignoring, accumulation, threshold check, running average and scaling. Live
 * points then trim the series to a sliding window of ResolutionSeconds. Min and max points are
 * kept for the chart's axes, and the threshold alert state is exposed for the view. IsActive
 * changes are published as events for the group view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValUE.Business;
using ValUE.Business.CustomMonitoring;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;

namespace ValUE.ViewModels.CustomMonitoring {
    public class CustomMonitorSeriesViewModel : ViewModelBaseExtended, IComparable<CustomMonitorSeriesViewModel> {

        #region Constructors

        /// <summary>
        /// The min/max sentinels carry DateTime.MinValue, so RefreshMinMax finds them older than a
        /// real point and rescans. Average is created before HandlePoints runs, so stored points
        /// are averaged too. A scale of 10 shows as 'x10'.
        /// </summary>
        public CustomMonitorSeriesViewModel(CustomMonitorChartViewModelBase chart, CustomMonitorSeries series, CustomMonitorChipViewModel chip = null) {
            Chart = chart;
            Series = series;
            ChipModel = chip;
            _portName = Series.PortName;
            _chipName = Series.ChipName;
            ResetExceededEventCommand = new RelayCommand(() => ExceededEventIsSet = false);

            ResolutionSeconds = 1;

            _selectedScale = "x" + Series.Scale.ToString();

            MinPoint = new(DateTime.MinValue, Double.MaxValue);
            MaxPoint = new(DateTime.MinValue, Double.MinValue);
            if(Series.Average != null) {
                Average = new(Series.Average.Value);
            }
            HandlePoints();
        }

        #endregion

        #region Properties

        public CustomMonitorChartViewModelBase Chart { get; protected set; }

        public CustomMonitorSeries Series { get; protected set; }

        public CustomMonitorChipViewModel ChipModel { get; protected set; }

        /// <summary>
        /// Each entry is the letter x followed by a factor that SelectedScale parses into
        /// Series.Scale.
        /// </summary>
        public IEnumerable<string> AvailableScales { get; } = new List<string>() { "x1000", "x100", "x10", "x1", "x0.1", "x0.01", "x0.001" };

        public ICommand ResetExceededEventCommand { get; private set; }

        /// <summary>
        /// G5 keeps five significant digits, so 3.14159 shows as 3.1416.
        /// </summary>
        public string Format { get => Chart.Scope.IsCustomFormat ? Chart.Scope.Format :  "G5"; }

        public CustomMonitorPoint MinPoint { get; protected set; }

        public CustomMonitorPoint MaxPoint { get; protected set; }

        public CustomMonitorAverageCounter Average { get; protected set; }

        public CustomMonitorSeries Points { get => Series; }

        public Chip Chip { get => ChipModel?.Chip; }

        /// <summary>
        /// _chipName is captured once in the constructor, whereas DeviceName is read from the
        /// series each time.
        /// </summary>
        public string DeviceFullName { get => Series.DeviceName + "." + _chipName; }

        public string Name { get => Series.Name; }

        public string FullName { get => DeviceFullName + " - " + Name; }

        public string Color { get => Series.Color; }

        public CustomMonitorLineStyle Style { get => Series.Style; }

        public int ResolutionSeconds { get; set; }

        /// <summary>
        /// Example: device 'D', chip 'C', group 'G' and port 'P' give Group 'D.C: G' and
        /// GroupFullName 'P.D.C: G'.
        /// </summary>
        public string Group { get => String.Join(": ", DeviceFullName, Series.Group); }

        public string GroupFullName { get => String.Join(".", _portName, Group); }

        public bool IsSelected {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Only a real change writes through to the series and publishes the event that the group
        /// view model uses to recompute its three-state IsActive.
        /// </summary>
        public bool IsActive {
            get { return Series.IsActive; }
            set { 
                if(Series.IsActive != value) {
                    Series.IsActive = value; 
                    RaisePropertyChanged(nameof(IsActive));
                    PubSubEvents.EventAggregator.Publish(new MonitoringItemPropertyChangedEvent() { Entity = Series, Property = nameof(IsActive) });
                }
            }
        }

        public double LastPointValue { 
            get { return _lastPointValue; }
            set { 
                if(_lastPointValue != value) {
                    _lastPointValue = value;
                    RaisePropertyChanged(nameof(LastPointInfo));
                }
            }
        }

        /// <summary>
        /// NaN, as set for ignored points, shows as N/A.
        /// </summary>
        public string LastPointInfo { 
            get {
                if(!Double.IsNaN(LastPointValue)) { 
                    return LastPointValue.ToString(Format); 
                }
                return "N/A";
            } 
        }

        /// <summary>
        /// Setting raises the warning properties even when the value is unchanged. The reset
        /// command clears the flag, so without ThresholdKeepAlert the next exceedance alerts again.
        /// </summary>
        public bool ExceededEventIsSet {
            get { return _overloadEventIsSet; }
            set { 
                _overloadEventIsSet = value; 
                RaisePropertyChanged(nameof(IsThresholdWarningVisible));
                RaisePropertyChanged(nameof(ThresholdExceededTime));
                RaisePropertyChanged(nameof(ThresholdExceededWarning));
            }
        }

        public bool IsThresholdWarningVisible => ExceededEventIsSet;

        protected CustomMonitorThresholdEventInfo ThresholdExceededInfo { get; set; } 

        public string ThresholdExceededTime => ThresholdExceededInfo.Time.ToString("HH:mm:ss.fff") ?? "";

        public string ThresholdExceededWarning => $"Warning: value '{ThresholdExceededInfo.Value.ToString(Format)}'" +
                                                  $" exceeded threshold {Series.Threshold.GetValueOrDefault().ToString(Format)}";

        /// <summary>
        /// Decimal points and commas are both mapped to the current culture's separator before
        /// parsing, so 'x0.01' gives 0.01 under either convention. Null becomes 'x1', and
        /// unparsable text falls back to a factor of 1. The new factor is written to the series and
        /// all stored points are rebuilt.
        /// </summary>
        public string SelectedScale { 
            get { return _selectedScale; }
            set { 
                if(_selectedScale != value) {
                    _selectedScale = value ?? "x1";
                    var decSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    if(!Double.TryParse(_selectedScale.Replace("x", String.Empty).Replace(",",decSeparator.ToString()).Replace(".",decSeparator.ToString()), out double val)) {
                        val = 1;
                        _selectedScale = "x" + val.ToString();
                    }
                    Series.Scale = val;
                    RaisePropertyChanged(nameof(SelectedScale));
                    HandlePoints();
                }
            } 
        }

        public bool CanUseScale { get => Chart.CanUseScale; }

        #endregion

        #region Update Methods

        /// <summary>
        /// Substring match, so a part such as 'D.C' matches every group of that chip.
        /// </summary>
        public bool MemberOfGroup(string group) {
            return Group.Contains(group);
        }

        public void Update() {
            RaisePropertyChanged(nameof(CanUseScale));
        }

        /// <summary>
        /// Rebuilds stored points from their readings (NoFormattedValue, kept as loaded) when
        /// scaling, accumulation, averaging or a sample offset apply, or when an earlier rebuild
        /// changed them; otherwise the points stay as they are and only the notifications and
        /// min/max refresh run. Series with a chip model are skipped entirely.
        /// </summary>
        protected void HandlePoints() {
            if(ChipModel == null) {
                // NaN never equals itself, so a point holding NaN always makes this test true.
                if(Series.Scale != 1d || Series.Average != null || Series.Accumulate || Series.Target.SamplesOffset > 0 || Series.Any(x => x.Value != x.NoFormattedValue)) {
                    // Copied first because Clear empties the series and also resets LastPointValue
                    // and the average, so accumulation and averaging restart from the oldest
                    // point.
                    var points = new List<CustomMonitorPoint>(Series);
                    Clear();
                    foreach(var point in points) {
                        var reading = point.NoFormattedValue;
                        if(Series.PointShouldBeIgnored) { 
                            point.Value = Double.NaN;
                        } else {
                            // Scaling comes first here, so accumulation, the threshold and the
                            // average work on scaled values.
                            point.Value = reading * Series.Scale;
                            HandleAccumulate(point);
                            HandleThreshold(point);
                            HandleAverage(point);
                            LastPointValue = point.Value;
                            // Restores the raw reading that HandleAccumulate or HandleAverage
                            // overwrote, so a later rebuild with another scale starts again from
                            // the readings.
                            point.NoFormattedValue = reading;
                        }
                        Series.AddLast(point);
                    }
                }
                Series.RaiseCollectionChanged();
                RefreshMinMax();
                Chart.MinMaxChanged();
            }
        }

        protected void HandleThreshold(CustomMonitorPoint point) {
            // A NaN value never compares greater, so ignored points never alert. Without
            // ThresholdKeepAlert only the first exceedance is labelled and beeps, until
            // ExceededEventIsSet is cleared.
            if(Series.Threshold != null && point.Value > Series.Threshold) {
                if(Series.ThresholdKeepAlert || !ExceededEventIsSet) {
                    point.Label = $"Threshold '{Series.Threshold.Value.ToString(Format)}' exceeded";
                    ThresholdExceededInfo = new CustomMonitorThresholdEventInfo(point.Timestamp, point.Value);
                    ExceededEventIsSet = true;
                    Chart.Owner.Monitor.Beep();
                }
            }
        }

        /// <summary>
        /// Adds the previous value to this one when the series is active. Example: previous 5 and
        /// reading 2 give 7. The value is also stored as the reading whenever accumulation is on,
        /// even for an inactive series.
        /// </summary>
        protected void HandleAccumulate(CustomMonitorPoint point) {
            if(Series.Accumulate) {
                if(Series.IsActive) { 
                    var lastValue = !Double.IsNaN(LastPointValue) ? LastPointValue : 0; // Handling nan and setting 0 instead
                    point.Value += lastValue; 
                }
                point.NoFormattedValue = point.Value; 
            }
        }

        protected void HandleAverage(CustomMonitorPoint point) {
            // Empty points are skipped. Others are replaced by the current running average, both
            // as value and as reading.
            if(Average != null && !point.IsEmpty) {
                // A copy is counted, so that replacing or scaling this point's value later does
                // not change the readings the next averages are taken over.
                Average.Add(new CustomMonitorPoint(point.Timestamp, point.Value));
                var average = Average.Value;
                point.Value = average;
                point.NoFormattedValue = average;
            }
        }

        /// <summary>
        /// A full rescan happens when the first non-empty point is newer than the stored min or
        /// max, meaning that extreme was trimmed away or is still the sentinel; otherwise only
        /// current is compared. Example: with the min at 10:00:00 and the window now starting at
        /// 10:00:01, the series is rescanned. NaN values never win a comparison.
        /// </summary>
        protected void RefreshMinMax(CustomMonitorPoint current=null) {
            var firstNonEmptyPoint = Points.FirstOrDefault(x => !x.IsEmpty);
            if(firstNonEmptyPoint != null) {
                if(MinPoint.Timestamp < firstNonEmptyPoint.Timestamp || MaxPoint.Timestamp < firstNonEmptyPoint.Timestamp) {
                    MinPoint = firstNonEmptyPoint;
                    MaxPoint = firstNonEmptyPoint;
                    foreach(var point in Series) {
                        if(point.Value < MinPoint.Value) {
                            MinPoint = point;
                        }
                        if(point.Value > MaxPoint.Value) {
                            MaxPoint = point;
                        }
                    }
                } else if(current != null){
                    if(current.Value < MinPoint.Value) {
                        MinPoint = current;
                    }
                    if(current.Value > MaxPoint.Value) {
                        MaxPoint = current;
                    }
                }
            }
        }


        /// <summary>
        /// Unlike HandlePoints, the steps run on the unscaled value. LastPointValue is recorded
        /// before scaling, and only then is the factor applied.
        /// </summary>
        public virtual void AddPoint(CustomMonitorPoint point) {
            if(Series.PointShouldBeIgnored) {
                point.Value = Double.NaN;
            }
            HandleAccumulate(point);
            HandleThreshold(point);
            HandleAverage(point);
            LastPointValue = point.Value;
            point.Value *= Series.Scale;
            Series.AddLast(point);

            if(Series.Count > 0) {
                var firstPoint = Points.FirstOrDefault();
                // Drops leading points older than the window. Example: ResolutionSeconds 60 and a
                // point at 12:01:00 remove every point before 12:00:00.
                while(firstPoint != null && firstPoint.Timestamp < point.Timestamp - TimeSpan.FromSeconds(ResolutionSeconds)) {
                    Series.RemoveFirst();
                    firstPoint = Points.FirstOrDefault();
                }
                // The change notification goes through InvokeUI, while the point itself is added
                // directly.
                InvokeUI(() => Series.RaiseCollectionChanged());
                RefreshMinMax(point);
            }
        }

        /// <summary>
        /// Zeroing LastPointValue restarts accumulation from 0.
        /// </summary>
        public virtual void Clear() {
            LastPointValue = 0; 
            Average?.Clear();
            Series.Clear();
            Series.RaiseCollectionChanged();
        }

        #endregion

        #region Comparator

        /// <summary>
        /// The series name is not compared, so two series on the same target index, port, device
        /// and chip compare as equal.
        /// </summary>
        public int CompareTo(CustomMonitorSeriesViewModel other) {
            if(Series.Target.Index != other.Series.Target.Index) { 
                return Series.Target.Index.CompareTo(other.Series.Target.Index);
            }
            if(Series.PortName != other.Series.PortName) {
                return Series.PortName.CompareTo(other.Series.PortName);
            }
            if(Series.DeviceName != other.Series.DeviceName) {
                return Series.DeviceName.CompareTo(other.Series.DeviceName);
            }
            return Series.ChipName.CompareTo(other.Series.ChipName);
        }

        #endregion

        #region Fields

        private string _portName;

        private string _chipName;

        private bool _isSelected;

        private string _selectedScale = String.Empty;

        protected double _lastPointValue = 0;

        private bool _overloadEventIsSet;

        #endregion
    
    }
}
