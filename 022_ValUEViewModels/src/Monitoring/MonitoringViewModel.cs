/*
 * Drives the monitoring tab for one Chip. It starts and stops the chip's DataMonitor and LmTool
 * runs, holds the settings those runs start with, and feeds incoming samples to a fixed set of
 * chart view models. The constructor subscribes to monitor events and event-aggregator messages,
 * then builds the charts in the order later used for on-screen layout. Each DataMonitor sample
 * updates the header values and is split into sub-samples, which AddSample routes by type to
 * exactly one chart through InvokeUI. The Can* and Is* properties are computed on every read from
 * chip and tool state, so after any state change UpdateOperationsControls or HandleChipChanged
 * must raise them for the view to refresh.
 */
#region using

using ValUE.Common.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Notifying;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Business;
using ValUE.Business.Mon;
using ValUE.Business.Monitoring;
using ValUE.Common;
using ValUE.Common.Resources;
using ValUE.ViewModels.Validators;

#endregion

namespace ValUE.ViewModels.Monitoring
{
    /// <summary>
    /// Implements IDataErrorInfo so the view can validate the interval, duration and description
    /// fields through the string indexer at the end of the class.
    /// </summary>
    public class MonitoringViewModel : ViewModelBaseExtended, IDataErrorInfo
    {
        #region Ctor

        /// <summary>
        /// The chip whose DataMonitor and LmTool this view model drives. It is set once in the
        /// constructor, and every event filter below compares against it.
        /// </summary>
        public Chip Chip { get; }

        /// <summary>
        /// Order matters here. GraphTimeResolution must exist before AvaloniaGraphTimeFrameLen
        /// looks up its 60-second entry, and HpdChart must exist before anything sets
        /// OperationMode. UpdateCharts and SetDefaultMonFile run last because they read every chart
        /// and the chip.
        /// </summary>
        public MonitoringViewModel(Chip chip)
        {
            Chip = chip;
            Chip.DataMonitor.SampleReceived += HandleDataMonitorSampleReceived;
            // Only the finished event whose task is this chip's DataMonitor reaches the handler,
            // which refreshes the start and stop button states.
            PubSubEvents.EventAggregator.Subscribe<TaskFinishedEvent>(e => e.Task == Chip.DataMonitor, HandleDataMonitoringFinished);
            Chip.LmTool.SampleReceived += HandleLmToolSampleReceived;
            InitEvents();
            DataMonitoringLogBytesCaptured = 0;
            GraphTimeResolution = new ObservableCollection<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(5, "5 sec"),
                new KeyValuePair<int, string>(10, "10 sec"),
                new KeyValuePair<int, string>(30, "30 sec"),
                new KeyValuePair<int, string>(60, "1 min"),
                new KeyValuePair<int, string>(120, "2 min"),
                new KeyValuePair<int, string>(300, "5 min"),
            };


            IsExpanded = true;
            GraphTimeFrameLen = 60;
            // Selects the 60-second pair. If no key matched, FirstOrDefault would give a pair with
            // key 0, and GraphTimeFrameLen ignores values that are not positive.
            AvaloniaGraphTimeFrameLen = GraphTimeResolution.FirstOrDefault(x => x.Key == 60);
            ColumnsCount = 1;
            DataMonitoringIntervalInMin = 1;

            // The AddChart order below is also the order in which LayoutCharts places visible
            // charts in the grid, so reordering these lines moves charts on screen.
            HpdChart = AddChart(new HpdChartViewModel(this));
            Va70xxLinkStatusChart = AddChart(new LinkStatusChartViewModel(this));
            Va70xxLinkQualityChart = AddChart(new LinkQualityChartViewModel(this));
            HpdVs3kChart = AddChart(new HpdVs3kChartViewModel(this));
            MseChart = AddChart(new MseChartViewModel(this));
            MaeOutChart = AddChart(new MaeOutChartViewModel(this));
            MaxErrorChart = AddChart(new MaxErrorChartViewModel(this));
            RetRateChart = AddChart(new RetRateChartViewModel(this));
            PerChart = AddChart(new PerChartViewModel(this));
            Va70xxPerChart = AddChart(new Va70xxPerChartViewModel(this));
            BerChart = AddChart(new BerChartViewModel(this));
            Va70xxBerChart = AddChart(new Va70xxBerChartViewModel(this));
            TemperatureChart = AddChart(new TemperatureChartViewModel(this));
            Va70xxRetRateChart = AddChart(new Va70xxRetRateChartViewModel(this));

            // Each chart refreshes its controls for the current chip before the visible ones are
            // placed in rows and columns.
            UpdateCharts();
            SetDefaultMonFile();
        }

        #endregion Ctor

        #region PubSubEvents

        /// <summary>
        /// Every subscription is filtered to this chip or its port, except UserModeChangedEvent,
        /// which always re-evaluates the BER and PER ribbon flags because they depend on admin
        /// mode.
        /// </summary>
        private void InitEvents()
        {
            PubSubEvents.EventAggregator.Subscribe<ChipChangedEvent>(e => e.Chip == Chip, HandleChipChanged);
            // Matches when any chip of any unit on the changed port is this Chip. A protocol
            // without monitoring support then stops both tools.
            PubSubEvents.EventAggregator.Subscribe<PortProtocolChangedEvent>(e => e.Port.Units.SelectMany(x => x.Chips).Any(x => x == Chip), e => HandleProtocolChanged(e.Port.Protocol));
            PubSubEvents.EventAggregator.Subscribe<FastBurnStateChangedEvent>(e => e.Chip.Port == Chip.Port, e => IsFastBurnStateChanged());
            PubSubEvents.EventAggregator.Subscribe<UserModeChangedEvent>(e => UpdateBerPerRibbonVisibility());
            PubSubEvents.EventAggregator.Subscribe<ChipPortsUpdatedEvent>(e => e.Chip == Chip, ChipPortsChangedEventHandler);
            // Only discoveries on this chip's port that also changed the topology trigger a
            // refresh.
            PubSubEvents.EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(e => e.Network.Port == Chip.Port && e.TopologyChanged, NetworkDiscoveryCompletedEventHadler);
        }

        /// <summary>
        /// Registers the chart in Charts and returns it with its own type, so the constructor can
        /// store it in its typed property in one step.
        /// </summary>
        private T AddChart<T>(T chart) where T : ChartViewModel
        {
            Charts.Add(chart);
            return chart;
        }

        private void ChipPortsChangedEventHandler(ChipPortsUpdatedEvent e)
        {
            InvokeUI(() =>
            {
                // Ports are refreshed only when something was added or removed. With a null event
                // both sides are null, which is not 0, so that branch runs as well. Charts are
                // refreshed in either case.
                if (e?.Added != 0 || e?.Removed != 0)
                    UpdatePorts();
                UpdateCharts();
            });
        }

        private void NetworkDiscoveryCompletedEventHadler(NetworkDiscoveryCompletedEvent e)
        {
            InvokeUI(() =>
            {
                UpdatePorts();
                UpdateCharts();
                UpdateBerPerRibbonVisibility();
            });
        }

        /// <summary>
        /// Cancels any running data monitor, then re-raises Chip so that bindings reading the chip
        /// reload it.
        /// </summary>
        private void UpdatePorts()
        {
            StopDataMonitoring();
            RaisePropertyChanged(nameof(Chip));
        }

        /// <summary>
        /// Refreshes every chart's controls before laying them out, because LayoutCharts skips
        /// charts whose IsVisible is false.
        /// </summary>
        private void UpdateCharts()
        {
            foreach (var chart in Charts)
                chart.UpdateControls();            

            LayoutCharts();
        }

        private void UpdateBerPerRibbonVisibility()
        {
            RaisePropertyChanged(nameof(IsBerHostCalculationVisible));
            RaisePropertyChanged(nameof(IsPerHostCalculationVisible));
        }

        #endregion PubSubEvents

        #region Busines Props


        /// <summary>
        /// The checks run in this order, and the first failing one sets BlockedMessage before
        /// returning false: fast burn in the link, VA7044 in SW protocol, then a DataMonitor that
        /// is not enabled. When all pass, BlockedMessage keeps whatever it last held.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (Chip.IsFastBurnInLink())
                {
                    BlockedMessage = "Fast Burn Started";
                    return false;
                }

                if (Chip.IsVa7044InSwProtocol())
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState;
                    return false;
                }

                if (!Chip.DataMonitor.IsEnabled)
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
                    return false;
                }
                return true;
            }
        }


        #endregion Busines Props

        #region Props

        /// <summary>
        /// Builds the tag passed to both log filename generators from the entry assembly version,
        /// with each part padded to two digits. For example, version 1.2.3 yields "Val010203".
        /// </summary>
        string ToolVersion
        {
            get
            {
                var ver = System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version;
                var toolVersion = $"Val{ver.Major:D2}{ver.Minor:D2}{ver.Build:D2}";
                return toolVersion;
            }
        }

        #region PER & BER

        /// <summary>
        /// Window, alpha and beta for PER and BER. StartDataMonitoring copies all six into
        /// DataMonitorSettings, so an edit takes effect only at the next start.
        /// </summary>
        public ulong WindowPER
        {
            get => _windowPER;
            set => SetProperty(ref _windowPER, value);
        }
        public float AlphaPER
        {
            get => _alphaPER;
            set => SetProperty(ref _alphaPER, value);
        }
        public float BetaPER
        {
            get => _betaPER;
            set => SetProperty(ref _betaPER, value);
        }

        public ulong WindowBER
        {
            get => _windowBER;
            set => SetProperty(ref _windowBER, value);
        }
        public float AlphaBER
        {
            get => _alphaBER;
            set => SetProperty(ref _alphaBER, value);
        }
        public float BetaBER
        {
            get => _betaBER;
            set => SetProperty(ref _betaBER, value);
        }

        /// <summary>
        /// Defaults before any user edit: a PER window of 10,000,000, a BER window of
        /// 10,000,000,000, and 0.8 and 0.2 for each alpha and beta pair.
        /// </summary>
        private ulong _windowPER = 10_000_000;
        private ulong _windowBER = 10_000_000_000;
        private float _alphaPER = 0.8f;
        private float _betaPER = 0.2f;
        private float _alphaBER = 0.8f;
        private float _betaBER = 0.2f;
        /// <summary>
        /// Shown only in admin mode, when SampleCalculator reports BER as available for this chip
        /// and the chip supports computing BER on the host. The PER flag below follows the same
        /// rule, and UpdateBerPerRibbonVisibility re-raises both.
        /// </summary>
        public bool IsBerHostCalculationVisible => ValUEEnv.IsAdminMode && SampleCalculator.IsBerAvailable(Chip) && Chip.SupportsBerOnHostCalculation();

        public bool IsPerHostCalculationVisible => ValUEEnv.IsAdminMode && SampleCalculator.IsPerAvailable(Chip) && Chip.SupportsPerOnHostCalculation();

        #endregion

        /// <summary>
        /// Written by the IsEnabled getter, so its value follows the last read of IsEnabled.
        /// </summary>
        private string _blockedMessage = string.Empty;

        public string BlockedMessage
        {
            get => _blockedMessage;
            set => SetProperty(ref _blockedMessage, value);
        }

        #region MaxErrAutoReset


        /// <summary>
        /// Panel-level expansion flag. CollapseAll and ExpandAll set it together with every chart's
        /// own flag.
        /// </summary>
        private bool _isExpanded;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// When enabled, AddMaxErrSample asks the DataMonitor to reset max error after every
        /// MaxErrorAutoResetThreshold samples counted in _maxErrSampleCounter. StartDataMonitoring
        /// sets the counter back to zero.
        /// </summary>
        private bool _maxErrAutoResetEnabled;

        private uint _maxErrAutoResetThreshold = 10;
        private int _maxErrSampleCounter;

        public bool MaxErrAutoResetEnabled
        {
            get => _maxErrAutoResetEnabled;
            set => SetProperty(ref _maxErrAutoResetEnabled, value);
        }

        public uint MaxErrorAutoResetThreshold
        {
            get => _maxErrAutoResetThreshold;
            set => SetProperty(ref _maxErrAutoResetThreshold, value);
        }

        public ObservableCollection<uint> MaxErrorAutoResetThresholds { get; set; }

        #endregion MaxErrAutoReset

        /// <summary>
        /// Choices for the graph time window, each keyed in seconds with its display text.
        /// MaxGraphTimeResolution reads the last key, 300.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> GraphTimeResolution { get; set; }

        private long _dataMonitoringLogBytesCaptured;

        /// <summary>
        /// Bytes written to the data monitor log. The value is reset to 0 on start and refreshed
        /// from Chip.DataMonitor.WrittenBytes on each sample while logging is enabled.
        /// </summary>
        public long DataMonitoringLogBytesCaptured
        {
            get => _dataMonitoringLogBytesCaptured;
            set => SetProperty(ref _dataMonitoringLogBytesCaptured, value);
        }

        private uint _dataMonitoringIntervalInMin = 1;

        /// <summary>
        /// Interval in minutes passed to Chip.DataMonitor.Start. The UI edits
        /// DataMonitoringIntervalInMinText, which copies a valid value here.
        /// </summary>
        public uint DataMonitoringIntervalInMin
        {
            get => _dataMonitoringIntervalInMin;
            set => SetProperty(ref _dataMonitoringIntervalInMin, value);
        }

        private string _dataMonitoringIntervalInMinText = "1";

        /// <summary>
        /// The attribute bounds the text to an unsigned integer from 1 to 65535.
        /// </summary>
        [UIntStringValidator(1, 65535)]
        public string DataMonitoringIntervalInMinText
        {
            get => _dataMonitoringIntervalInMinText;
            set
            {
                // The number is parsed only when the text actually changed and HasErrors reports
                // no errors, so rejected text leaves the last accepted interval in place. The
                // start button state is re-raised in every case.
                if (SetProperty(ref _dataMonitoringIntervalInMinText, value) && !HasErrors)
                {
                    DataMonitoringIntervalInMin = uint.Parse(_dataMonitoringIntervalInMinText);
                }
                RaisePropertyChanged(nameof(IsStartButtonEnabled));
            }
        }

        public HpdChartViewModel HpdChart { get; private set; }
        public HpdVs3kChartViewModel HpdVs3kChart { get; private set; }
        public MseChartViewModel MseChart { get; private set; }
        public MaxErrorChartViewModel MaxErrorChart { get; private set; }
        public MaeOutChartViewModel MaeOutChart { get; private set; }
        public RetRateChartViewModel RetRateChart { get; private set; }
        public PerChartViewModel PerChart { get; private set; }
        public Va70xxPerChartViewModel Va70xxPerChart { get; private set; }
        public BerChartViewModel BerChart { get; private set; }
        public Va70xxBerChartViewModel Va70xxBerChart { get; private set; }
        public TemperatureChartViewModel TemperatureChart { get; private set; }
        public LinkStatusChartViewModel Va70xxLinkStatusChart { get; private set; }
        public LinkQualityChartViewModel Va70xxLinkQualityChart { get; private set; }
        public Va70xxRetRateChartViewModel Va70xxRetRateChart { get; private set; }

        /// <summary>
        /// All chart view models in insertion order. Bulk operations such as reset, start, expand,
        /// layout and frame length loop over it.
        /// </summary>
        public ObservableCollection<ChartViewModel> Charts { get; set; } = new ObservableCollection<ChartViewModel>();

        #region GraphTimeFrameLen

        /// <summary>
        /// StartTime and EndTime bound the visible time window; GraphTimeFrameLen moves it to begin
        /// at the current time.
        /// </summary>
        private DateTime _startTime;
        public DateTime StartTime
        {
            get => _startTime;
            set => SetProperty(ref _startTime, value);
        }

        private DateTime _endTime;
        public DateTime EndTime
        {
            get => _endTime;
            set => SetProperty(ref _endTime, value);
        }

        private int _graphTimeFrameLen;
        /// <summary>
        /// Seconds of history shown, and values of zero or less are ignored. A value of 30 sets
        /// EndTime to StartTime plus 30,000 ms and pushes 30000 as FrameLength to each chart, which
        /// works in milliseconds.
        /// </summary>
        public int GraphTimeFrameLen
        {
            get => _graphTimeFrameLen;
            set
            {
                if (value > 0)
                {
                    SetProperty(ref _graphTimeFrameLen, value);
                    StartTime = DateTime.Now;
                    EndTime = StartTime.AddMilliseconds(value * 1000);
                    foreach (var chartView in Charts)
                    {
                        if (chartView != null)
                            chartView.FrameLength = value * 1000;
                    }
                }
            }
        }

        private KeyValuePair<int, string>? _avaloniaGraphTimeFrameLen;
        /// <summary>
        /// The time-resolution pair chosen in the picker. A change forwards its key to
        /// GraphTimeFrameLen, or 60 when the selection is cleared to null.
        /// </summary>
        public KeyValuePair<int, string>? AvaloniaGraphTimeFrameLen
        {
            get => _avaloniaGraphTimeFrameLen;
            set
            {
                if (SetProperty(ref _avaloniaGraphTimeFrameLen, value))
                    GraphTimeFrameLen = _avaloniaGraphTimeFrameLen ?.Key ?? 60;
            }
        }
        #endregion GraphTimeFrameLen

        #region Column Layout

        /// <summary>
        /// Derived flags for the layout buttons and the info panel. They have no backing fields, so
        /// ColumnsCount re-raises all four on every set.
        /// </summary>
        public bool IsAdditionalInfoVisible => ColumnsCount == 1;
        public bool IsOneColumnLayoutButtonChecked => ColumnsCount == 1;
        public bool IsTwoColumnLayoutButtonChecked => ColumnsCount == 2;
        public bool IsThreeColumnLayoutButtonChecked => ColumnsCount == 3;
        public int MaxGraphTimeResolution => GraphTimeResolution.Last().Key;
        /// <summary>
        /// Number of grid columns LayoutCharts divides the visible charts into. It must not be 0
        /// when LayoutCharts runs, since it is used as a divisor.
        /// </summary>
        public byte ColumnsCount
        {
            get => columnsCount;
            set
            {
                SetProperty(ref columnsCount, value);
                RaisePropertyChanged(nameof(IsAdditionalInfoVisible));
                RaisePropertyChanged(nameof(IsOneColumnLayoutButtonChecked));
                RaisePropertyChanged(nameof(IsTwoColumnLayoutButtonChecked));
                RaisePropertyChanged(nameof(IsThreeColumnLayoutButtonChecked));
            }
        }
        private byte columnsCount = 1;

        #endregion Column Layout

        #region Additional Control Info
        /// <summary>
        /// Free text included in the data monitor log filename. The IDataErrorInfo indexer rejects
        /// characters not allowed in file names.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                SetProperty(ref description, value);
            }
        }
        private string description;

        /// <summary>
        /// The header values below are set from each DataMonitorSample in ProcessSample. The
        /// nullable ones display "N/A" when the sample carries no value.
        /// </summary>
        public double? TMDSSpeed
        {
            get => _tmdsSpeed;
            set
            {
                SetProperty(ref _tmdsSpeed, value);
                RaisePropertyChanged(nameof(TMDSSpeedDisplayValue));
            }
        }
        private double? _tmdsSpeed;

        public string TMDSSpeedDisplayValue => _tmdsSpeed != null ? _tmdsSpeed.ToString() : "N/A";

        /// <summary>
        /// Assigned without an equality check. Each set raises only the display value and makes
        /// HpdChart refresh its controls, so HpdChart must already exist.
        /// </summary>
        public OperationMode OperationMode
        {
            get => _operationMode;
            set
            {
                _operationMode = value;
                RaisePropertyChanged(nameof(OperationModeDisplayValue));
                HpdChart.UpdateControls();
            }
        }
        public string OperationModeDisplayValue => OperationMode.GetDisplayValue();
        private OperationMode _operationMode;

        /// <summary>
        /// Raises the display value only when the length actually changes. The display text itself
        /// comes from DataMonitorSample.FormatCableLength.
        /// </summary>
        public float? CableLength
        {
            get => _cableLength;
            set
            {
                if (_cableLength != value)
                {
                    _cableLength = value;
                    RaisePropertyChanged(nameof(CableLengthDisplayValue));
                }
            }
        }
        public string CableLengthDisplayValue => DataMonitorSample.FormatCableLength(_cableLength);
        private float? _cableLength;

        public double? ResetCount
        {
            get => _resetCount;
            set => SetProperty(ref _resetCount, value);
        }
        private double? _resetCount;

        /// <summary>
        /// Raises both itself and its display text on every set. The display is the enum name in
        /// upper case, or "N/A" when the status is null.
        /// </summary>
        public LinkStatus? LinkStatus
        {
            get => _linkStatus;
            set
            {
                _linkStatus = value;
                RaisePropertyChanged(nameof(LinkStatus));
                RaisePropertyChanged(nameof(LinkStatusDisplayValue));
            }
        }
        public string LinkStatusDisplayValue => !_linkStatus.HasValue ? "N/A" : _linkStatus.Value.ToString().ToUpper();
        private LinkStatus? _linkStatus;

        /// <summary>
        /// Display text is raised after each set. ProcessSample passes PamMode.None when a sample
        /// has no PAM value.
        /// </summary>
        public PamMode PamMode
        {
            get => _pamMode;
            set
            {
                SetProperty(ref _pamMode, value);
                RaisePropertyChanged(nameof(PamModeDisplayValue));
            }
        }
        public string PamModeDisplayValue => _pamMode.GetDisplayValue();
        private PamMode _pamMode;

        public double? TmdsOutVs3k
        {
            get => _tmdsOutVs3k;
            set
            {
                SetProperty(ref _tmdsOutVs3k, value);
                RaisePropertyChanged(nameof(TmdsOutVs3kDisplayValue));
            }
        }
        public string TmdsOutVs3kDisplayValue => !TmdsOutVs3k.HasValue ? "N/A" : TmdsOutVs3k.Value.ToString();
        private double? _tmdsOutVs3k;

        public double? TmdsInVs3k
        {
            get => _tmdsInVs3k;
            set
            {
                SetProperty(ref _tmdsInVs3k, value);
                RaisePropertyChanged(nameof(TmdsInVs3kDisplayValue));
            }
        }
        public string TmdsInVs3kDisplayValue => !TmdsInVs3k.HasValue ? "N/A" : TmdsInVs3k.Value.ToString();
        private double? _tmdsInVs3k;

        /// <summary>
        /// Like OperationMode, assigned without a change check and raising only its display value.
        /// </summary>
        public AutoLPPFMode AutoLppfMode
        {
            get => _autoLppfMode;
            set
            {
                _autoLppfMode = value;
                RaisePropertyChanged(nameof(AutoLppfModeDisplayValue));
            }
        }
        public string AutoLppfModeDisplayValue => AutoLppfMode.GetDisplayValue();
        private AutoLPPFMode _autoLppfMode;

        #endregion Additional Control Info

        #endregion

        #region Monitoring

        /// <summary>
        /// The start and stop data monitoring commands are created once and cached. The other
        /// commands here are built anew on each read of their property.
        /// </summary>
        ICommand _stopDataMonitoringCommand;

        public ICommand BrowsePerfomanceLogPathCommand => new RelayCommand(BrowsePerfomanceLogPath);
        public ICommand CollapseAllCommand => new RelayCommand(CollapseAll);
        public ICommand ExpandAllCommand => new RelayCommand(ExpandAll);
        /// <summary>
        /// The command parameter is converted to a byte column count, so a parameter of "2" gives a
        /// two-column grid.
        /// </summary>
        public ICommand UpdateLayoutCommand => new RelayCommand<object>((x) => UpdateLayout(Convert.ToByte(x)));

        /// <summary>
        /// Does nothing if the count is unchanged. Otherwise it applies the new count and lays the
        /// charts out again with every chart expanded.
        /// </summary>
        private void UpdateLayout(byte columnsCount)
        {
            if (ColumnsCount == columnsCount)
                return;
            ColumnsCount = columnsCount;
            LayoutCharts(true);
        }

        private void CollapseAll()
        {
            IsExpanded = false;
            foreach (var chart in Charts)
                chart.IsExpanded = false;
        }

        private void ExpandAll()
        {
            IsExpanded = true;
            foreach (var chart in Charts)
                chart.IsExpanded = true;
        }

        /// <summary>
        /// Opens the monitoring log directory through the shell. Any exception from Process.Start
        /// is shown as an error alert instead of propagating.
        /// </summary>
        private void BrowsePerfomanceLogPath()
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = ValUESettings.MonitoringLogDirectory,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }
        }

        public ICommand StopDataMonitoringCommand => _stopDataMonitoringCommand ?? (_stopDataMonitoringCommand = new RelayCommand(StopDataMonitoring));

        /// <summary>
        /// Cancels only when the monitor is running. HandleDataMonitoringFinished refreshes the
        /// buttons once the matching TaskFinishedEvent arrives.
        /// </summary>
        private void StopDataMonitoring()
        {
            if (CanStopDataMonitoring)
                Chip.DataMonitor.Cancel();
        }

        ICommand _startDataMonitoringCommand;

        public ICommand StartDataMonitoringCommand => _startDataMonitoringCommand ?? (_startDataMonitoringCommand = new RelayCommand(StartDataMonitoring));

        /// <summary>
        /// Returns without effect if the monitor or a blocking tool is running. Otherwise it resets
        /// counters and charts, builds the log path and settings, and starts the chip's
        /// DataMonitor.
        /// </summary>
        private void StartDataMonitoring()
        {
            if (!CanStartDataMonitoring)
                return;

            _maxErrSampleCounter = 0;
            DataMonitoringLogBytesCaptured = 0;
            // Each chart is first reset through its ResetCommand and only then told to start
            // monitoring.
            StartUpdate();

            foreach (var chartViewModel in Charts)
                chartViewModel?.StartMonitoring();

            // The log is written to MonitoringLogDirectory under a name built from the chip, the
            // tool version tag and Description.
            var logFilename = DataMonitor.GenerateLogFilename(Chip, ToolVersion, Description);
            var logPath = Path.Combine(ValUESettings.MonitoringLogDirectory, logFilename);
            var dataMonitorSettings = new DataMonitorSettings
            {
                PerWindow = WindowPER,
                PerAlpha = AlphaPER,
                PerBeta = BetaPER,
                BerWindow = WindowBER,
                BerAlpha = AlphaBER,
                BerBeta = BetaBER,
            };
            Chip.DataMonitor.Start(DataMonitoringIntervalInMin, logPath, dataMonitorSettings);
            // Raises the start and stop state properties after the start call, so the view
            // re-reads them against the started monitor.
            UpdateOperationsControls();
        }

        /// <summary>
        /// Places visible charts row by row, counting only visible ones. With 2 columns, the fourth
        /// visible chart has index 3, giving row 1 and column 1. When expand is true, every chart
        /// is also expanded, hidden ones included.
        /// </summary>
        public void LayoutCharts(bool expand = false)
        {
            var index = 0;
            for (var i = 0; i < Charts.Count; i++)
            {
                var chartViewModel = Charts[i];
                if (expand)
                    chartViewModel.IsExpanded = true;

                if (chartViewModel.IsVisible)
                {
                    chartViewModel.Row = (byte)(index / ColumnsCount);
                    chartViewModel.Column = (byte)(index % ColumnsCount);
                    index++;
                }
                else
                {
                    // Hidden charts are parked at row 0, column 0 so that they do not consume a
                    // grid slot.
                    chartViewModel.Row = 0;
                    chartViewModel.Column = 0;
                }
            }
        }
        /// <summary>
        /// Polling runs only while the tab is loaded, and HandleTabUnloaded stops it again.
        /// </summary>
        public void HandleTabLoaded()
        {
            Chip.DataMonitor.StartPolling();
            UpdateOperationsControls();
            LayoutCharts();
        }

        public void HandleTabUnloaded()
        {
            Chip.DataMonitor.StopPolling();
        }

        /// <summary>
        /// IsEnabled is raised before BlockedMessage, so the getter updates the message before the
        /// view re-reads it. Charts are laid out again only on a FirmwareVersion change, but each
        /// chart refreshes its controls on any change to the chip.
        /// </summary>
        void HandleChipChanged(ChipChangedEvent e)
        {
            RaisePropertyChanged(nameof(CanStartDataMonitoring));
            RaisePropertyChanged(nameof(CanStopDataMonitoring));
            RaisePropertyChanged(nameof(CanStartLinkMonitoring));
            RaisePropertyChanged(nameof(CanStopLinkMonitoring));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(BlockedMessage));
            RaisePropertyChanged(nameof(IsLmToolVisible));
            UpdateBerPerRibbonVisibility();
            if (e.Property == nameof(Chip.FirmwareVersion))
            {
                LayoutCharts();

            }
            foreach (var chart in Charts)
                chart.UpdateControls();
        }

        /// <summary>
        /// A protocol without monitoring support stops both the data monitor and the LmTool. Each
        /// stop call itself does nothing if its tool is idle.
        /// </summary>
        private void HandleProtocolChanged(ProtocolType protocol)
        {
            if (!protocol.SupportsMonitoring())
            {
                StopDataMonitoring();
                StopLmTool();
            }
        }

        /// <summary>
        /// Re-raises every property derived from tool state, so the buttons and the enabled state
        /// match the running tools.
        /// </summary>
        private void UpdateOperationsControls()
        {
            RaisePropertyChanged(nameof(CanStartDataMonitoring));
            RaisePropertyChanged(nameof(CanStopDataMonitoring));
            RaisePropertyChanged(nameof(CanStartLinkMonitoring));
            RaisePropertyChanged(nameof(CanStopLinkMonitoring));
            RaisePropertyChanged(nameof(IsLinkMonitorStopped));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsStartButtonEnabled));
        }

        /// <summary>
        /// Also requires the validation state to be clean, so invalid interval text disables the
        /// start button.
        /// </summary>
        public bool IsStartButtonEnabled => CanStartDataMonitoring && !HasErrors;

        /// <summary>
        /// Never true while the data monitor runs. For Ayalon chips, both a running LmTool and a
        /// running fast burn block a start; for other families, only a running LmTool does.
        /// </summary>
        public bool CanStartDataMonitoring => !Chip.DataMonitor.IsRunning && (Chip.Family == ChipFamily.Ayalon ? !Chip.LmTool.IsRunning && !Chip.IsFastBurnRunning : !Chip.LmTool.IsRunning);

        private void StartUpdate()
        {
            foreach (var chart in Charts)
                chart.ResetCommand.Execute(null);
        }

        void HandleDataMonitoringFinished(TaskFinishedEvent e)
        {
            UpdateOperationsControls();
        }

        void IsFastBurnStateChanged()
        {
            UpdateOperationsControls();
        }

        public bool CanStopDataMonitoring => Chip.DataMonitor.IsRunning;

        /// <summary>
        /// Log byte count is copied only while logging is enabled; the sample is processed in
        /// either case.
        /// </summary>
        private void HandleDataMonitorSampleReceived(DataMonitorSampleReceivedEventArgs e)
        {
            if (Chip.DataMonitor.LoggingEnabled)
                DataMonitoringLogBytesCaptured = Chip.DataMonitor.WrittenBytes;
            ProcessSample(e.Sample);
        }

        /// <summary>
        /// Header values are set directly, without InvokeUI, and only the chart updates go through
        /// InvokeUI. Every sub-sample in sample.Samples is routed through AddSample.
        /// </summary>
        private void ProcessSample(DataMonitorSample sample)
        {
            TMDSSpeed = sample.Tmds;
            TmdsInVs3k = sample.HdmiInTmds;
            TmdsOutVs3k = sample.HdmiOutTmds;
            PamMode = sample.PAM ?? PamMode.None;
            OperationMode = sample.OperationMode;
            AutoLppfMode = sample.AutoLppfMode;
            LinkStatus = sample.LinkStatus;
            CableLength = sample.CableLength;
            ResetCount = sample.ResetCount;

            foreach (var monitoringSample in sample.Samples)
                AddSample(monitoringSample);
        }

        /// <summary>
        /// A null sample throws ArgumentNullException, and any type not listed throws
        /// ArgumentException. The first matching case wins, so the order counts if one sample type
        /// derives from another.
        /// </summary>
        public void AddSample(IDataMonitorSample sample)
        {
            if (sample == null)
                throw new ArgumentNullException(nameof(sample));

            switch (sample)
            {
                case HpdSample hpd:
                    AddHpdSample(hpd);
                    break;
                case HpdVs3kSample hpdVs3k:
                    AddHpdSample(hpdVs3k);
                    break;
                case MseSample mse:
                    AddMseSample(mse);
                    break;
                case MaxErrSample maxErr:
                    AddMaxErrSample(maxErr);
                    break;
                case MaeSample maeOut:
                    AddMaeOutSample(maeOut);
                    break;
                case RetRateSample retRate:
                    AddRetRateSample(retRate);
                    break;
                case BerSample ber:
                    AddBerSample(ber);
                    break;
                case PerSample per:
                    AddPerSample(per);
                    break;
                case BerVa70xxSample ber:
                    AddBerSample(ber);
                    break;
                case PerVa70xxSample per:
                    AddPerSample(per);
                    break;
                case TemperatureSample temperature:
                    AddTemperatureSample(temperature);
                    break;
                case Va70xxLinkStatusSample linkStatus:
                    AddVa70xxLinkStatus(linkStatus);
                    break;
                case Va70xxLinkQualityLevelSample linkQuality:
                    AddVa70xxLinkQuality(linkQuality);
                    break;
                case Va70xxRetRateSample retRate:
                    AddVa70xxRetRate(retRate);
                    break;
                default:
                    throw new ArgumentException($"Unexpected sample type: {sample.GetType()}");
            }
        }

        /// <summary>
        /// Overloads pick the chart by parameter type: the HpdVs3kSample overload feeds
        /// HpdVs3kChart, and the Va70xx BER and PER overloads below feed the Va70xx charts.
        /// </summary>
        public void AddHpdSample(HpdSample sample)
        {
            InvokeUI(() => HpdChart.AddSample(sample));
        }

        public void AddHpdSample(HpdVs3kSample sample)
        {
            InvokeUI(() => HpdVs3kChart.AddSample(sample));
        }

        public void AddMseSample(MseSample sample)
        {
            InvokeUI(() => MseChart.AddSample(sample));
        }

        public void AddMaxErrSample(MaxErrSample sample)
        {
            // With a threshold of 10, samples 1 to 10 raise the counter to 10. Before sample 11 is
            // charted the reset is pushed and the counter restarts, so after that a reset precedes
            // every tenth sample.
            if (MaxErrAutoResetEnabled && _maxErrSampleCounter >= MaxErrorAutoResetThreshold)
            {
                Chip.DataMonitor.PushResetMaxErr();
                _maxErrSampleCounter = 0;
            }
            InvokeUI(() => MaxErrorChart.AddSample(sample));
            _maxErrSampleCounter++;
        }

        public void AddMaeOutSample(MaeSample sample)
        {
            InvokeUI(() => MaeOutChart.AddSample(sample));
        }

        public void AddRetRateSample(RetRateSample sample)
        {
            InvokeUI(() => RetRateChart.AddSample(sample));
        }

        public void AddBerSample(BerSample berSample)
        {
            InvokeUI(() => BerChart.AddSample(berSample));
        }

        public void AddPerSample(PerSample sample)
        {
            InvokeUI(() => PerChart.AddSample(sample));
        }

        public void AddBerSample(BerVa70xxSample berSample)
        {
            InvokeUI(() => Va70xxBerChart.AddSample(berSample));
        }

        public void AddPerSample(PerVa70xxSample sample)
        {
            InvokeUI(() => Va70xxPerChart.AddSample(sample));
        }

        private void AddTemperatureSample(TemperatureSample sample)
        {
            InvokeUI(() => TemperatureChart.AddSample(sample));
        }

        void AddVa70xxLinkStatus(Va70xxLinkStatusSample sample)
        {
            InvokeUI(() => Va70xxLinkStatusChart.AddSample(sample));
        }

        void AddVa70xxLinkQuality(Va70xxLinkQualityLevelSample sample)
        {
            InvokeUI(() => Va70xxLinkQualityChart.AddSample(sample));
        }

        void AddVa70xxRetRate(Va70xxRetRateSample sample)
        {
            InvokeUI(() => Va70xxRetRateChart.AddSample(sample));
        }
        #endregion Monitoring

        #region LinkMonitoring

        /// <summary>
        /// Visibility of the LM tool section is decided by LmTool.IsEnabled for this chip.
        /// </summary>
        public bool IsLmToolVisible => LmTool.IsEnabled(Chip);

        public bool IsLinkMonitorStopped => !Chip.LmTool.IsRunning;

        /// <summary>
        /// Path of the .mon file that StartLmTool parses. It is set to the family default on
        /// construction and by the default start command, or to a file the user picks through the
        /// browse command.
        /// </summary>
        private string _monFilePath;
        public string MonFilePath
        {
            get => _monFilePath;
            set
            {
                if (SetProperty(ref _monFilePath, value))
                {
                    RaisePropertyChanged(nameof(IsCustomMonFile));
                }
            }
        }

        /// <summary>
        /// True only for a set path that differs from the family default. A chip family with no
        /// default never counts a null path as custom.
        /// </summary>
        public bool IsCustomMonFile => MonFilePath != null && MonFilePath != GetDefaultMonFile();

        private uint _linkMonitorDurationMinutes = 1;

        public uint LinkMonitorDurationMinutes
        {
            get => _linkMonitorDurationMinutes;
            set
            {
                _linkMonitorDurationMinutes = value;
                RaisePropertyChanged(nameof(LinkMonitorDurationMinutes));
            }
        }

        /// <summary>
        /// Taken from the .mon file's ProbeInterval in seconds and passed to LmTool.Start in
        /// milliseconds, so 0.5 becomes 500.
        /// </summary>
        private double _linkMonitoringPollingInterval;

        public double LinkMonitorPollingInterval
        {
            get => _linkMonitoringPollingInterval;
            set
            {
                _linkMonitoringPollingInterval = value;
                RaisePropertyChanged(nameof(LinkMonitorPollingInterval));
            }
        }

        /// <summary>
        /// Requires the data monitor, the LmTool and fast burn all to be idle, for every chip
        /// family.
        /// </summary>
        public bool CanStartLinkMonitoring => !Chip.DataMonitor.IsRunning && !Chip.LmTool.IsRunning && !Chip.IsFastBurnRunning;

        public bool CanStopLinkMonitoring => Chip.LmTool.IsRunning;

        List<MonParameterDefinition> _linkMonitoringParameters = new List<MonParameterDefinition>();

        public ICommand BrowseAndRunCustomMonFileCommand => new RelayCommand(BrowseAndRunCustomMonFile);

        /// <summary>
        /// Does nothing while link monitoring is blocked or the dialog returns no file name.
        /// </summary>
        private void BrowseAndRunCustomMonFile()
        {
            if (!CanStartLinkMonitoring)
                return;

            var filename = DialogBox.ShowLoadFileDialog("LM Tool file (*.mon)|*.mon");
            if (!string.IsNullOrEmpty(filename))
            {
                MonFilePath = filename;
                // If the tool does not start, the path falls back to the family default, so
                // IsCustomMonFile turns false again.
                if (!StartLmTool())
                    SetDefaultMonFile();
            }
        }

        public ICommand BrowseLMToolLogDirCommand => new RelayCommand(BrowseLinkMonitorLogDir);

        private void BrowseLinkMonitorLogDir()
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = ValUESettings.LMToolLogDirectory,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }
        }

        public ICommand StartLinkMonitoringCommand => new RelayCommand(() => StartDefaultLinkMonitoring());

        /// <summary>
        /// Always resets to the family default file before starting, discarding any custom file
        /// chosen earlier.
        /// </summary>
        private void StartDefaultLinkMonitoring()
        {
            if (!CanStartLinkMonitoring)
                return;

            SetDefaultMonFile();
            StartLmTool();
        }


        /// <summary>
        /// Returns true only when the file parsed and LmTool.Start was called. A
        /// duplicate-definition file or an unencrypted file alerts the user. A missing file, which
        /// includes a null path, or a null parse result is only logged. Other parse exceptions are
        /// not caught here.
        /// </summary>
        private bool StartLmTool()
        {
            if (!File.Exists(MonFilePath))
            {
                Logs.Default.Warn(string.Format(LmTool.LMToolFileMissing, MonFilePath));
                return false;
            }

            MonFile monFile = null;
            try
            {
                monFile = MonFileParser.ParseFile(MonFilePath);
            }
            catch (MonFileDefinitionsDuplicatesException e)
            {
                DialogBox.AlertError(string.Format(LmTool.LMToolFileDuplicateDefinitions, MonFilePath));
                Logs.Default.Error(e.Message);
                return false;
            }
            catch (FileNotEncryptedException)
            {
                DialogBox.AlertError(LmTool.WrongConfigFile);
                return false;
            }

            if (monFile != null)
            {
                LinkMonitorPollingInterval = monFile.ProbeInterval;
                _linkMonitoringParameters = monFile.Definitions;
                // Captured bytes are reset before each run, and HandleLmToolSampleReceived then
                // updates them from Chip.LmTool.WrittenBytes.
                LMToolLogBytesCaptured = 0;

                // Subscribed on each successful start and removed by the handler itself, so each
                // run holds one subscription.
                Chip.LmTool.MonitoringFinished += HandleLinkMonitoringFinished;

                var logFilename = LmTool.GenerateLogFilename(Chip, ToolVersion);
                var logPath = Path.Combine(ValUESettings.LMToolLogDirectory, logFilename);
                // Duration in minutes is cast to int, and the polling interval is converted from
                // seconds to milliseconds.
                Chip.LmTool.Start((int)LinkMonitorDurationMinutes, Convert.ToInt32(LinkMonitorPollingInterval * 1000), _linkMonitoringParameters, logPath);

                UpdateOperationsControls();
                return true;
            }

            Logs.Default.Error(string.Format(LmTool.LMToolFileInvalid, MonFilePath));
            return false;
        }

        void HandleLmToolSampleReceived(LmToolSample sample)
        {
            LMToolLogBytesCaptured = Chip.LmTool.WrittenBytes;
        }

        /// <summary>
        /// Unsubscribes before refreshing the buttons, so the next StartLmTool can subscribe again
        /// without doubling calls.
        /// </summary>
        void HandleLinkMonitoringFinished()
        {
            Chip.LmTool.MonitoringFinished -= HandleLinkMonitoringFinished;
            UpdateOperationsControls();
        }

        public ICommand StopLinkMonitoringCommand => new RelayCommand(StopLmTool);

        /// <summary>
        /// Cancels only a running LmTool. The MonitoringFinished handler then refreshes the
        /// buttons.
        /// </summary>
        private void StopLmTool()
        {
            if (!CanStopLinkMonitoring)
                return;

            Chip.LmTool.Cancel();
        }

        public ICommand OpenMonFileFolderCommand => new RelayCommand(OpenMonFileFolder);

        /// <summary>
        /// Opens the folder containing the current .mon file. With no path set, FileName is null,
        /// and the resulting exception is shown as an alert.
        /// </summary>
        private void OpenMonFileFolder()
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = string.IsNullOrEmpty(MonFilePath) ? null : Path.GetDirectoryName(MonFilePath),
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }

        }

        long _LMToolLogBytesCaptured;

        /// <summary>
        /// Raises on every set, even when the value is unchanged.
        /// </summary>
        public long LMToolLogBytesCaptured
        {
            get => _LMToolLogBytesCaptured;
            set
            {
                _LMToolLogBytesCaptured = value;
                RaisePropertyChanged(nameof(LMToolLogBytesCaptured));
            }
        }

        private void SetDefaultMonFile()
        {
            MonFilePath = GetDefaultMonFile();
        }

        /// <summary>
        /// Ayalon and Nilan choose a host-side or other-side file by Chip.Side, while Rigel has a
        /// single file. Any other family gets null instead of a path under LocalDirectory.
        /// </summary>
        private string GetDefaultMonFile()
        {
            string filename = null;

            if (Chip.Family == ChipFamily.Ayalon)
                filename = Chip.Side == ChipSide.Host ? LmTool.AyalonTxMonFileName : LmTool.AyalonRxMonFileName;
            else if (Chip.Family == ChipFamily.Nilan)
                filename = Chip.Side == ChipSide.Host ? LmTool.DanTxMonFileName : LmTool.DanRxMonFileName;
            else if (Chip.Family == ChipFamily.Rigel)
                filename = LmTool.VS3KMonFileName;

            if (filename == null)
                return null;
            return Path.Combine(ValUESettings.LocalDirectory, filename);
        }

        #endregion LinkMonitoring


        #region IDataErrorInfo Members

        /// <summary>
        /// No object-level error is reported; only the per-property indexer below produces
        /// messages.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns an empty string for a valid value or an unlisted property name, and an error
        /// message otherwise.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                switch (columnName)
                {
                    // Both numeric properties must lie from 1 to 65535, the same range as the
                    // attribute on the interval text.
                    case nameof(DataMonitoringIntervalInMin):
                        if (!(DataMonitoringIntervalInMin > 0 && DataMonitoringIntervalInMin <= 65535))
                            result = "Value must be in range from 1 to 65535";
                        break;
                    case nameof(LinkMonitorDurationMinutes):
                        if (!(LinkMonitorDurationMinutes > 0 && LinkMonitorDurationMinutes <= 65535))
                            result = "Value must be in range from 1 to 65535";

                        break;
                    // Null or whitespace descriptions are accepted. Otherwise any character that
                    // Path.GetInvalidFileNameChars lists makes the description invalid.
                    case nameof(Description):
                        if (Description != null && !String.IsNullOrWhiteSpace(Description))
                        {
                            var invalidChars = Path.GetInvalidFileNameChars();
                            if (Description.IndexOfAny(invalidChars) >= 0)
                            {
                                // The message lists only the printable, non-whitespace invalid
                                // characters, leaving out control characters that cannot be
                                // displayed.
                                var exceptions = Path.GetInvalidFileNameChars().Where(x => !char.IsWhiteSpace(x) && !char.IsControl(x));
                                result = "Description can't contain any of the following characters: " + string.Join(" ", exceptions);
                            }
                        }
                        break;
                }

                return result;
            }
        }
    }

    #endregion IDataErrorInfo Members
}
