/*
 * Base view model for one monitoring chart, built from a scope config and its series. Chart
 * settings such as the Y limits, log scale, legend and threshold labels are stored on Scope. Each
 * change is passed to an abstract hook that a subclass uses to update its chart. Series view
 * models live in Series and are regrouped into SeriesGroups by group name whenever the set
 * changes. RefreshItems rebuilds that set from the scope targets and the given chips, and
 * HandleDataFrame feeds sample values into the matching series on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Privito.Common.Notifying;
using ValUE.Business;
using ValUE.Business.CustomMonitoring;
using Tools.Mvvm;
using System.Collections.ObjectModel;
using System.Globalization;

namespace ValUE.ViewModels.CustomMonitoring
{
    public abstract class CustomMonitorChartViewModelBase : ViewModelBaseExtended
    {
        public const string DEFAULT_TITLE = "Graph";

        public ObservableCollection<CustomMonitorSeriesViewModel> Series { get; } = new ObservableCollection<CustomMonitorSeriesViewModel>();

        public ObservableCollection<CustomMonitorSeriesGroupViewModel> SeriesGroups { get; set; } = new ObservableCollection<CustomMonitorSeriesGroupViewModel>();

        protected CustomMonitorSeriesViewModel _selectedSeries;

        /// <summary>
        /// Each given series gets a view model with a null chip. Groups are built only when at
        /// least one series is supplied, so an empty or null input leaves SeriesGroups empty.
        /// </summary>
        protected CustomMonitorChartViewModelBase(CustomMonitorViewModel owner, CustomMonitorScopeConfig scope, IEnumerable<CustomMonitorSeries> series)
        {
            Owner = owner;
            Scope = scope;

            if (series != null && series.Count() > 0)
            {
                Series.Clear();

                foreach (var item in series)
                {
                    var seriesVM = new CustomMonitorSeriesViewModel(this, item, null);
                    Series.Add(seriesVM);
                }

                RefreshSeriesGroups();
            }
        }

        public CustomMonitorViewModel Owner { get; }

        public CustomMonitorScopeConfig Scope { get; private set; }

        public bool CanUseScale => Owner.MonitoringIsNotRunning;
        public string Name => Scope.Name;
        public string Title => Scope.Title;
        public string Description => Scope.Description;
        public bool IsDescriptionVisible => !string.IsNullOrEmpty(Description);

        /// <summary>
        /// Must be assigned before SaveChart runs. If it is null, the call throws, the exception is
        /// caught and logged, and SaveChart returns false.
        /// </summary>
        public Action<string> SaveChartAction { get; set; }

        public bool HasSingleSeriesGroup => (SeriesGroups.Count == 1);

        /// <summary>
        /// Assigning null is ignored, so this setter cannot clear the selection. Groups other than
        /// the new series' group lose their selection, and the IsSelected flags of the old and new
        /// series are switched before the change is raised.
        /// </summary>
        public CustomMonitorSeriesViewModel SelectedSeries
        {
            get
            {
                return _selectedSeries;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (_selectedSeries != value)
                {
                    foreach (var seriesGroup in SeriesGroups.Where(x => x.Name != value.Group))
                    {
                        seriesGroup.SelectedSeries = null;
                    }

                    if (_selectedSeries != null)
                    {
                        _selectedSeries.IsSelected = false;
                    }

                    _selectedSeries = value;
                    _selectedSeries.IsSelected = true;

                    RaisePropertyChanged(nameof(SelectedSeries));
                }
            }
        }

        /// <summary>
        /// For example, a custom Format of "F2" gives "{V:F2}", and with no custom format the
        /// result is "{V:G5}".
        /// </summary>
        public string AxisYTextPattern => "{V:" + (Scope.IsCustomFormat ? Scope.Format : "G5") + "}";

        public string YMin
        {
            get
            {
                if (!Scope.YMin.HasValue)
                {
                    return null;
                }

                // ToString uses the current culture, and commas become dots. A value of 1.5 under
                // a comma-decimal culture therefore shows as "1.5".
                return Scope.YMin.Value.ToString().Replace(",", ".");
            }

            set
            {
                // Both commas and dots are replaced with the culture's decimal separator before
                // parsing, so "1,5" and "1.5" both give 1.5. Text that does not parse, including
                // an empty string, removes the limit. A null value throws at Replace.
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                if (!Double.TryParse(value.Replace(",", separator.ToString()).Replace(".", separator.ToString()), out double result))
                {
                    Scope.YMin = null;
                }
                else
                {
                    Scope.YMin = result;
                }

                RaisePropertyChanged(nameof(YMin));
                RaisePropertyChanged(nameof(YMinChart));
                HandleYMinChanged(Scope.YMax);
            }
        }

        protected abstract void HandleYMinChanged(double? yMax);

        public string YMax
        {
            get
            {
                if (!Scope.YMax.HasValue)
                {
                    return null;
                }

                return Scope.YMax.Value.ToString().Replace(",", ".");
            }

            set
            {
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                if (!Double.TryParse(value.Replace(",", separator.ToString()).Replace(".", separator.ToString()), out double result))
                {
                    Scope.YMax = null;
                }
                else
                {
                    Scope.YMax = result;
                }

                RaisePropertyChanged(nameof(YMax));
                RaisePropertyChanged(nameof(YMaxChart));
                HandleYMaxChanged(Scope.YMax);
            }
        }

        protected abstract void HandleYMaxChanged(double? yMax);

        /// <summary>
        /// An explicit YMin wins. Otherwise the lowest MinPoint value among series whose value is
        /// not NaN is used, minus a margin of 1. Minima of 3, NaN and 5 give 2, and when every
        /// value is NaN or there are no series the result is -1.
        /// </summary>
        public double YMinChart
        {
            get
            {
                if (Scope.YMin.HasValue)
                {
                    return Scope.YMin.Value;
                }

                var validPoints = Series.Where(x => !double.IsNaN(x.MinPoint.Value)).Select(x => (double)x.MinPoint.Value);
                if (!validPoints.Any())
                {
                    return -1;
                }

                return validPoints.Min() - 1;
            }
        }

        /// <summary>
        /// Mirrors YMinChart. Maxima of 7 and 9 give 10, and with no valid value the result is 1.
        /// </summary>
        public double YMaxChart
        {
            get
            {
                if (Scope.YMax.HasValue)
                {
                    return Scope.YMax.Value;
                }

                var validPoints = Series.Where(x => !double.IsNaN(x.MaxPoint.Value)).Select(x => (double)x.MaxPoint.Value);
                if (!validPoints.Any())
                {
                    return 1;
                }

                return validPoints.Max() + 1;
            }
        }

        public bool Logarithmic
        {
            get
            {
                return Scope.Logarithmic;
            }

            set
            {
                // The value is written and the hook is called only on a real change, so setting
                // the same value does not redraw. The same pattern is used for ShowThresholdLabels
                // and ShowLegend.
                if (Scope.Logarithmic != value)
                {
                    Scope.Logarithmic = value;
                    RaisePropertyChanged(nameof(Logarithmic));
                    HandleLogarithmicChange(value);
                }
            }
        }


        public bool ShowThresholdLabels
        {
            get
            {
                return Scope.ShowThresholdLabels;
            }

            set
            {
                if (Scope.ShowThresholdLabels != value)
                {
                    Scope.ShowThresholdLabels = value;
                    RaisePropertyChanged(nameof(ShowThresholdLabels));
                    HandleShowThresholdLabelsChanged(value);
                }
            }
        }

        public bool ShowLegend
        {
            get
            {
                return Scope.ShowLegend;
            }

            set
            {
                if (Scope.ShowLegend != value)
                {
                    Scope.ShowLegend = value;
                    RaisePropertyChanged(nameof(ShowLegend));
                    HandleShowLegendChanged(value);
                }
            }
        }

        private ICommand _activateAllItemsCommand;
        private ICommand _deactivateAllItemsCommand;

        /// <summary>
        /// These two commands are created once and cached, while the other commands are created
        /// anew on every read.
        /// </summary>
        public ICommand ActivateAllItemsCommand => _activateAllItemsCommand ?? (_activateAllItemsCommand = new RelayCommand(() =>
        {
            ApplayActivateFilter(x => true);
        }));

        public ICommand DeactivateAllItemsCommand => _deactivateAllItemsCommand ?? (_deactivateAllItemsCommand = new RelayCommand(() =>
        {
            ApplayActivateFilter(x => false);
        }));

        public ICommand ActivateExceededItemsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The series are reached through the groups, so a series that belongs to no
                    // group is not changed. A series stays active only if its exceeded event is
                    // set.
                    var series = SeriesGroups.SelectMany(x => x.Series);
                    foreach (var serie in series)
                    {
                        serie.IsActive = serie.ExceededEventIsSet;
                    }
                });
            }
        }

        /// <summary>
        /// Sets IsActive on every series in Series, not through the groups.
        /// </summary>
        protected void ApplayActivateFilter(Func<CustomMonitorSeriesViewModel, bool> predicate)
        {
            foreach (var item in Series)
            {
                item.IsActive = predicate(item);
            }
        }

        public ICommand ExportToImageCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    string dialogCaption = "Monitoring Chart Image (*.png)|*.png|All files (*.*)|*.*";
                    var filename = DialogBox.ShowSaveFileDialog(dialogCaption, Owner.ChartImageFilename);

                    // A cancelled dialog returns without saving. The chosen file name is stored on
                    // Owner only after a successful save, so the next dialog starts from it.
                    if (string.IsNullOrEmpty(filename))
                    {
                        return;
                    }

                    if (SaveChart(filename))
                    {
                        Owner.ChartImageFilename = filename;
                        Logs.Default.Info("Monitoring Chart Image saved - '" + Owner.ChartImageFilename + "'");
                    }
                });
            }
        }

        /// <summary>
        /// The path is resolved through Owner, and a null path is passed on to it. Any exception
        /// from resolving or saving is logged and reported as false.
        /// </summary>
        public bool SaveChart(string filePath = null)
        {
            try
            {
                var fullPath = Owner.ResolveImageFilePathName(filePath);

                SaveChartAction(fullPath);

                return true;
            }
            catch (Exception ex)
            {
                Logs.Default.Error("Failed to export monitoring chart to image.", ex);
            }

            return false;
        }

        public ICommand ClearAllItemsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    foreach (var serie in Series)
                    {
                        serie.Clear();
                    }

                    // Each series is cleared first, and then the subclass clears its own capture
                    // data.
                    HandleClearCaptureScopeData();
                });
            }
        }

        protected abstract void HandleClearCaptureScopeData();

        public ICommand ClearAllAlarmsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    foreach (var serie in Series)
                    {
                        serie.ResetExceededEventCommand.Execute(null);
                    }
                });
            }
        }

        public ICommand CollapseAllCaptureGroupsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    foreach (var captureGroup in SeriesGroups)
                    {
                        captureGroup.IsExpanded = false;
                    }
                });
            }
        }

        public ICommand ExpandAllCaptureGroupsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    foreach (var captureGroup in SeriesGroups)
                    {
                        captureGroup.IsExpanded = true;
                    }
                });
            }
        }

        /// <summary>
        /// Raises the computed axis limits so bindings read them again after series extremes
        /// change.
        /// </summary>
        public void MinMaxChanged()
        {
            RaisePropertyChanged(nameof(YMinChart));
            RaisePropertyChanged(nameof(YMaxChart));
        }

        protected void RefreshSeriesGroups()
        {
            // Anonymous types compare by value, so Distinct merges equal FullName and Name pairs,
            // and the result is sorted by Name.
            var groups = Series.Select(x => new { FullName = x.GroupFullName, Name = x.Group }).Distinct().OrderBy(x => x.Name).ToList();

            // The list is copied with ToList so that groups can be removed from SeriesGroups while
            // it is being iterated.
            foreach (var seriesGroup in SeriesGroups.ToList())
            {
                var value = groups.FirstOrDefault(x => x.Name == seriesGroup.Name);

                if (value == null)
                {
                    SeriesGroups.Remove(seriesGroup);
                }
            }

            foreach (var group in groups)
            {
                var seriesGroup = SeriesGroups.FirstOrDefault(x => x.Name == group.Name);

                if (seriesGroup == null)
                {
                    // New groups start active. Existing groups keep their state and only have
                    // their series replaced.
                    var scg = new CustomMonitorSeriesGroupViewModel(this)
                    {
                        Name = group.Name,
                        GroupFullName = group.FullName,
                        IsActive = true,
                    };

                    SeriesGroups.AddAndSort(scg);
                    seriesGroup = scg;
                }

                // Membership uses an exact group name match, so each series belongs to its own
                // group only.
                seriesGroup.UpdateSeries(Series.Where(x => x.Group == group.Name));
            }
        }

        public void Update()
        {
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(CanUseScale));
            RaisePropertyChanged(nameof(AxisYTextPattern));

            // Each group refreshes itself before the collection-level properties are raised.
            foreach (var series in SeriesGroups)
            {
                series.Refresh();
            }

            RaisePropertyChanged(nameof(Series));
            RaisePropertyChanged(nameof(SeriesGroups));
            RaisePropertyChanged(nameof(HasSingleSeriesGroup));
        }

        /// <summary>
        /// This lock is static, so RefreshItemsWithLock calls are serialized across every chart
        /// instance, not just one chart.
        /// </summary>
        private static Object lockSeriesObject = new Object();

        /// <summary>
        /// Builds one series for each target and matching chip, skipping LogOnly targets. Two
        /// targets and three matching chips give six series. chipIndex counts every chip, not only
        /// the matching ones, so any chip after the first in the sequence gets a patched color even
        /// if an earlier chip did not match.
        /// </summary>
        public void RefreshItems(IEnumerable<CustomMonitorChipViewModel> chips)
        {
            var newSeries = new List<CustomMonitorSeries>();

            foreach (var target in Scope.Targets)
            {
                int chipIndex = 0;
                foreach (var chipVM in chips)
                {
                    // on the first chip stick with the original color, for other chip use different color
                    var targetClone = target.DeepCopy<CustomMonitorTargetConfig>();
                    if (chipIndex > 0)
                    {
                        targetClone.PatchColor();
                    }

                    bool match = targetClone.MatchesFamily(chipVM.Chip.Family);

                    if (!targetClone.LogOnly && match)
                    {
                        var series = new CustomMonitorSeries(targetClone, chipVM.Chip);
                        newSeries.Add(series);
                    }

                    chipIndex++;
                }
            }

            // The series collection is changed only inside InvokeUI. Sync pairs new series with
            // existing view models through Matches and builds view models for new ones with the
            // factory below.
            InvokeUI(() =>
            {
                // update existing series
                Sync(newSeries, Series, (entity, vm) => entity.Matches(vm.Series),
                    entity => {
                        // The chip view model is found by comparing the underlying Chip, and the
                        // new series takes the owner's current time resolution.
                        var chip = chips.FirstOrDefault(x => x.Chip == entity.Chip);
                        var vm = new CustomMonitorSeriesViewModel(this, entity, chip);
                        vm.ResolutionSeconds = Owner.SeriesTimeResolution;

                        return vm;
                    });

                RefreshSeriesGroups();
            });
        }

        public void RefreshItemsWithLock(IEnumerable<CustomMonitorChipViewModel> chips)
        {
            lock (lockSeriesObject)
            {
                RefreshItems(chips);
            }
        }

        /// <summary>
        /// Returns the targets of this chip's series, which may be clones with patched colors, plus
        /// every LogOnly target of the scope. LogOnly targets never produce a series.
        /// </summary>
        public IEnumerable<CustomMonitorTargetConfig> GetTargets(CustomMonitorChipViewModel chip)
        {
            var targets = new List<CustomMonitorTargetConfig>();

            // one series per config target
            targets.AddRange(Series.Where(x => x.ChipModel == chip).Select(x => x.Series.Target));

            targets.AddRange(Scope.Targets.Where(x => x.LogOnly));

            return targets;
        }

        public void HandleDataFrame(CustomMonitorSample sample)
        {
            foreach (var item in Series.Where(x => x.Chip == sample.Chip))
            {
                // Each series is matched to the sample field with the same name. A missing field
                // adds a NaN point, so the timeline keeps a gap instead of skipping the timestamp.
                var field = sample.Fields.FirstOrDefault(x => x.Name == item.Name);
                var value = (field == null) ? double.NaN : field.Value;

                // Each point is sent to the UI thread on its own.
                InvokeUI(() => item.AddPoint(new CustomMonitorPoint(sample.Timestamp, value)));
            }
        }

        public abstract void OnSampleReceived(IEnumerable<CustomMonitorSample> frames);

        public abstract void HandleLogsLoaded();

        public abstract void HandleUpdateControls(bool skipSeriesUpdate);
        protected abstract void HandleShowLegendChanged(bool newValue);
        protected abstract void HandleShowThresholdLabelsChanged(bool newValue);
        protected abstract void HandleLogarithmicChange(bool newValue);
    }
}
