/*
 * Runs a plugin's monitoring loop in the background and shows its readings as a grid of charts.
 * Update builds one chart per action group that has double-returning actions, and lays the charts
 * out in ColumnCount columns. Start allows one run at a time through _runningGuard and runs Run on
 * a thread pool thread. When Run ends, Start releases the guard and refreshes CanStart and
 * CanStop. Stop and Run share _sessionLock and _stopRequested, so a stop issued during a run
 * reaches that run's session.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tools.Mvvm;
using Privito.Common.Threading;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
	public class PluginMonitoringViewModel : PluginViewModel
    {
        protected ValUE.Business.Plugins.PluginMonitoringSession _session;

        public IEnumerable<PluginMonitoringChartViewModel> Charts { get; protected set; }

        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();

        private readonly object _sessionLock = new object();
        private bool _stopRequested;

        public PluginMonitoringViewModel(ValUE.Business.Plugins.Plugin plugin)
            : base(plugin)
        {
            ColumnCount = 1;
        }

        protected override void Update()
        {
            base.Update();
            this.UpdateCharts();
            LayoutCharts();
        }

        protected virtual void UpdateCharts()
        {
            List<PluginMonitoringChartViewModel> charts = new List<PluginMonitoringChartViewModel>();
            foreach (var group in Plugin.ActionGroups)
            {
                // Only actions returning double are plotted. A group without any gets no chart, so
                // every chart has at least one series.
                var readers = group.Actions.Where(x => x.ReturnType == typeof(double)).ToArray();
                if (readers.Length == 0)
                {
                    continue;
                }

                PluginMonitoringChartViewModel chart = new PluginMonitoringChartViewModel(group, readers);
                charts.Add(chart);
            }

            this.Charts = charts;
            this.RaisePropertyChanged(nameof(Charts));
        }


        private byte _columnCount = 1;
        public byte ColumnCount { get => _columnCount; set => SetProperty(ref _columnCount, value); }

        public bool IsRunning => this._runningGuard.IsLocked;
        public bool CanStart => !this.IsRunning;
        public bool CanStop => IsRunning;

        public System.Windows.Input.ICommand StartCommand => new RelayCommand(this.Start);
        private void Start()
        {
            // TryLock fails while a run is active, so a second Start does nothing.
            if (_runningGuard.TryLock())
            {
                lock (_sessionLock)
                {
                    // Cleared under the lock so that a stop from an earlier run does not cancel
                    // this one.
                    _stopRequested = false;
                }
                Task.Run(() =>
                {
                    try
                    {
                        this.Run(null);
                    }
                    catch (OperationCanceledException)
                    {
                        Logs.Default.Info("Monitoring stopped.");
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logs.Default.Info("Monitoring failed.", ex);
                        return;
                    }
                    Logs.Default.Info("Monitoring completed.");
                }).ContinueWith(task =>
                {
                    this._runningGuard.Unlock();
                    this.UpdateUI();
                });
            }
        }

        public System.Windows.Input.ICommand LayoutChartsCommand => new RelayCommand<object>(this.LayoutCharts);
        private void LayoutCharts(object columns)
        {
            // The command parameter goes through Convert.ToByte, so both a string "2" and an int 2
            // select two columns.
            this.ColumnCount = Convert.ToByte(columns);
            LayoutCharts();
        }

        public System.Windows.Input.ICommand ExpandCommand => new RelayCommand(() => this.ExpandCollapseCharts(true));
        public System.Windows.Input.ICommand CollapseCommand => new RelayCommand(() => this.ExpandCollapseCharts(false));

        private void ExpandCollapseCharts(bool flExpand)
        {
            foreach (var chart in this.Charts)
            {
                chart.IsExpanded = flExpand;
            }
        }

        public virtual void Run(uint? minutes = null)
        {
            // When started by Start, this runs on a thread pool thread; each series clear is
            // dispatched to the UI thread.
            Plugin.ResetExecution();

            this.ClearCharts();
            this.UpdateUI();

            lock (_sessionLock)
            {
                // The session is created and any pending stop is applied under the same lock that
                // Stop takes, so a Stop that arrived before this point still cancels the new
                // session.
                this._session = new PluginMonitoringSession(this.Plugin, minutes);
                if (_stopRequested)
                    this._session.Cancellation.Cancel();
            }
            this._session.StartMonitoring();

            try
            {
                while (true)
                {
                    this._session.StartCycle();

                    // One timestamp is shared by every chart in a cycle, so the points from one
                    // cycle line up.
                    DateTime timestamp = DateTime.Now;

                    foreach (var series in this.Charts)
                    {
                        series.Read(timestamp);
                    }

                    // The end check comes after reading, so the cycle that reaches EndTime is
                    // still recorded, and EndCycle is skipped for it.
                    if (timestamp >= this._session.EndTime)
                    {
                        break;
                    }

                    this._session.EndCycle();
                }
            }
            finally
            {
                // EndMonitoring runs whether the loop breaks or an exception leaves it.
                this._session.EndMonitoring();
            }
        }

        public System.Windows.Input.ICommand StopCommand => new RelayCommand(this.Stop);
        public void Stop()
        {
            // A stop before the run has created its session is remembered and applied by Run.
            lock (_sessionLock)
            {
                // A stop while idle is ignored, so it cannot cancel the next run.
                if (IsRunning)
                {
                    _stopRequested = true;
                    this._session?.Cancellation.Cancel();
                }
            }
        }

        private void ClearCharts()
        {
            foreach (var chart in this.Charts)
            {
                chart.Clear();
            }
        }

        private void LayoutCharts()
        {
            int no = 0;
            // Charts are numbered in order and placed row by row: with ColumnCount 3, chart index
            // 4 goes to row 1, column 1.
            for (int i = 0; i < Charts.Count(); i++)
            {
                var chart = this.Charts.ElementAt(i);
                chart.Row = (byte)(no / ColumnCount);
                chart.Col = (byte)(no % ColumnCount);
                no++;
            }
        }

        private void UpdateUI()
        {
            this.RaisePropertyChanged(nameof(CanStart));
            this.RaisePropertyChanged(nameof(CanStop));
        }
    }
}
