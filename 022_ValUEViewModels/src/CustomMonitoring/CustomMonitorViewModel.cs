/*
 * Drives a custom monitoring screen. It lists monitoring configuration files, the chips the active
 * configuration supports, and a chart built from that configuration. It starts, pauses and stops a
 * CustomMonitor whose events feed samples back into the chart. Choosing a configuration refreshes
 * the chip list and rebuilds the chart, and Run turns the active chips and the chart's targets
 * into a CustomMonitorSession with a fresh log folder. Monitor callbacks and log loading do their
 * UI work through InvokeUI, and PreparingEnvironmentIsRunning blocks starting while the chart or a
 * session is being prepared. A saved log can be loaded back, which replaces the chart with one
 * built from the stored series and clears the active configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using Tools.Scripting;
using ValUE.Business;
using ValUE.Business.CustomMonitoring;
using ValUE.Common;
using Logs = ValUE.Common.Logging.Logs;
using Settings = ValUE.Common.Settings.ValUESettings;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Notifying;
using System.Threading.Tasks;

namespace ValUE.ViewModels.CustomMonitoring
{
	/// <summary>
	/// Holds UI state for one monitoring tool; derived screens can override chip filtering, control
	/// refresh, sample handling and log-load handling through the virtual members.
	/// </summary>
	public class CustomMonitorViewModel : ViewModelBaseExtended
	{
		private CustomMonitorConfigViewModel _activeConfig;
		private CommentsViewModel _commentsViewModel;
		private int _durationMinutes;
		private int _samplingIntervalMS;
		private int _seriesResolution;
		private KeyValuePair<int, string>? _avaloniaSeriesTimeResolution;
		private CustomMonitorChartViewModelBase _chart;
		private MetadataViewModel _activeMetadata;
		private bool _preparingEnvironmentIsRunning;
		public CustomMonitor Monitor { get; set; }
		public CustomMonitorSession Session { get; set; }
		private ICustomMonitorChartFactory _chartFactory { get; }
		public ObservableCollection<CustomMonitorConfigViewModel> Configs { get; } = [];
		public ObservableCollection<CustomMonitorChipViewModel> Chips { get; set; } = [];
		protected string _activeConfigFilePath = string.Empty;
		protected string _activeConfigLink = string.Empty;
		/// <summary>
		/// Evaluates to CustomMonitoring_Chart.png via the static ToolPrefix.
		/// </summary>
		public string ChartImageFilename { get; set; } = $"{ToolPrefix}_Chart.png";
		/// <summary>
		/// Folder of the last loaded log file; the load dialog opens here, or in the configured
		/// default while it is still empty.
		/// </summary>
		public string LogsDirectory { get; set; } = string.Empty;
		public string CurrentLogFolderName { get; set; } = string.Empty;
		/// <summary>
		/// Set by InitLogs when a run starts; the csv log and png chart of that run both live in
		/// this folder and share its name.
		/// </summary>
		public string CurrentLogFolderPath { get; set; } = string.Empty;
		public string CurrentLogFileName { get; private set; } = string.Empty;
		public string CurrentPngFileName { get; private set; } = string.Empty;
		public CustomMonitorViewModel(ICustomMonitorChartFactory chartFactory)
		{
			_chartFactory = chartFactory;
			Monitor = new CustomMonitor(new CSharpScriptCompiler());
			// Each of these handlers routes its UI work through InvokeUI.
			Monitor.Started += Monitoring_Started;
			Monitor.Paused += Monitoring_Paused;
			Monitor.Finished += Monitoring_Finished;
			Monitor.SamplesReceived += Monitoring_SamplesReceived;
			// Keys are seconds per chart point; the int.MaxValue entry is labelled continuous and
			// is also the default.
			SeriesTimeResolutions = new ObservableCollection<KeyValuePair<int, string>>
			{
				new KeyValuePair<int, string>(1, "1 second"),
				new KeyValuePair<int, string>(5, "5 seconds"),
				new KeyValuePair<int, string>(10, "10 seconds"),
				new KeyValuePair<int, string>(30, "30 seconds"),
				new KeyValuePair<int, string>(60, "1 minute"),
				new KeyValuePair<int, string>(120, "2 minutes"),
				new KeyValuePair<int, string>(300, "5 minutes"),
				new KeyValuePair<int, string>(int.MaxValue, "continuous")
			};
			// Must run after SeriesTimeResolutions is filled, because the default picks its entry
			// with First, which fails on a null or unmatched list; Chart is still null here, so no
			// series are touched.
			SetParametersToDefaultCommand.Execute(null);
			// In each subscription the first lambda tests the event, so chips are refreshed only
			// when a removed unit or port belongs to a listed chip, or when discovery reports a
			// changed topology.
			EventAggregator.Subscribe<UnitRemovedEvent>(e => Chips.Any(x => x.Chip.Unit == e.Unit), unit =>
			{
				HandleChipsChanged();
			});
			EventAggregator.Subscribe<PortRemovedEvent>(e => Chips.Any(x => x.Chip.BelongsTo(e.Port)), e =>
			{
				HandleChipsChanged();
			});
			EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(e => e.TopologyChanged, y =>
			{
				HandleChipsChanged();
			});
			CommentsViewModel = new CommentsViewModel();
			// Configs must be loaded before the active config is chosen below.
			LoadConfigs();
			// Attempt to load the most recent Config if available - if not just take the first
			CustomMonitorConfigViewModel vm = !string.IsNullOrWhiteSpace(Settings.CustomMonitoringRecentConfig) ? Configs.FirstOrDefault(x => x.FilePath == Settings.CustomMonitoringRecentConfig) :  null;
			// Assigning ActiveConfig runs its setter, which builds the chip list and the chart for
			// that config.
			ActiveConfig = vm ?? Configs.FirstOrDefault();
		}
		/// <summary>
		/// Re-created on each enumeration; its only item starts a snapshot run through
		/// StartOnceCommand.
		/// </summary>
		public IEnumerable<MenuItemViewModel> StartOptions
		{
			get
			{
				yield return new MenuItemViewModel("Start Once", () => StartOnceCommand?.Execute(null));
			}
		}
		protected CustomMonitorChartViewModelBase CreateChart(CustomMonitorScopeConfig config) => _chartFactory.Create(this, config);
		protected CustomMonitorChartViewModelBase CreateChart(string logFile, List<CustomMonitorSeries> series) => _chartFactory.Create(this, new CustomMonitorScopeConfig() { Name = "Log", Title = $"Log file loaded - {logFile}" }, series);
		
		public CustomMonitorConfigViewModel ActiveConfig
		{
			get { return _activeConfig; }
			set
			{
				// Captured before the assignment because BuildScopes_OnActiveConfigChanged_Async
				// replaces Chart, after which the old chart's series could no longer be reached
				// for clearing.
				CustomMonitorChartViewModelBase oldChart = Chart;
				if (SetProperty(ref _activeConfig, value))
				{
					ActiveConfigFilePath = _activeConfig?.FilePath ?? string.Empty;
					ActiveMetadata = _activeConfig?.Metadata;
					// Remembered so the next constructor run can reselect this file; a null config
					// stores an empty string, which makes that run fall back to the first config.
					Settings.CustomMonitoringRecentConfig = _activeConfig?.FilePath ?? string.Empty;
					RaisePropertyChanged(nameof(CanStart));
					RaisePropertyChanged(nameof(CanEditAndSaveActiveConfig));
					oldChart?.Series.Clear();
					// Chips are refreshed before scopes are built so the active chips handed to
					// the new chart are already filtered by the new config.
					RefreshChips();
					BuildScopes_OnActiveConfigChanged_Async();
				}
			}
		}
		public CommentsViewModel CommentsViewModel
		{
			get { return _commentsViewModel; }
			set { SetProperty(ref _commentsViewModel, value, nameof(CommentsViewModel)); }
		}
		public bool MonitoringIsNotRunning => !Monitor.IsRunning;
		public bool ActiveConfigIsValid => ActiveConfig != null;
		public bool CanEditAndSaveActiveConfig => MonitoringIsNotRunning && ActiveConfigIsValid;
		/// <summary>
		/// True only when no preparation is running, monitoring is not running, at least one chip
		/// is active and a config is selected.
		/// </summary>
		public bool CanStart 
		{ 
			get 
			{
				if (PreparingEnvironmentIsRunning)
				{
					return false;
				}
				if (MonitoringIsNotRunning)
				{
					if (Chips.Count(x => x.IsActive) > 0)
					{
						return ActiveConfigIsValid;
					}
				}
				return false;
			} 
		}
		/// <summary>
		/// A paused monitor can still be stopped but not paused again.
		/// </summary>
		public bool CanStop { get { return Monitor.IsRunning || Monitor.IsPaused; } }
		public bool CanPause { get { return Monitor.IsRunning; } }
		public int DurationMinutes
		{
			get { return _durationMinutes; }
			set { SetProperty(ref _durationMinutes, value, nameof(DurationMinutes)); }
		}
		public int SamplingIntervalMS
		{
			get { return _samplingIntervalMS; }
			set { SetProperty(ref _samplingIntervalMS, value, nameof(SamplingIntervalMS)); }
		}
		public string ActiveConfigFilePath
		{
			get { return _activeConfigFilePath; }
			set
			{
				// Only a real change updates the link and raises a notification.
				if (_activeConfigFilePath != value)
				{
					_activeConfigFilePath = value;
					ActiveConfigLink = value;
					RaisePropertyChanged(nameof(ActiveConfigFilePath));
				}
			}
		}
		public string ActiveConfigLink
		{
			get
			{
				return _activeConfigLink;
			}
			set
			{
				// Shortens a path to its root and file name, e.g. C:\Configs\Lab\a.xml becomes
				// C:\...\a.xml, while C:\a.xml already equals root plus name and is kept as is.
				if (string.IsNullOrWhiteSpace(value))
				{
					_activeConfigLink = string.Empty;
				}
				else
				{
					string drivePath = Path.GetPathRoot(value);
					string fileName = Path.GetFileName(value);
					_activeConfigLink = Path.Combine(drivePath, fileName) == value
						  ? value
						  : Path.Combine(drivePath, "...", fileName);
				}

				RaisePropertyChanged(nameof(ActiveConfigLink));
			}
		}
		public ObservableCollection<KeyValuePair<int, string>> SeriesTimeResolutions { get; set; }
		public int SeriesTimeResolution
		{
			get { return _seriesResolution; }
			set
			{
				// Values of zero or below are ignored; an accepted value is pushed to every series
				// of the current chart, and with no chart only the field changes.
				if (value > 0)
				{
					SetProperty(ref _seriesResolution, value);
					foreach (CustomMonitorSeriesViewModel series in Chart?.Series ?? [])
					{
						series.ResolutionSeconds = value;
					}
				}
			}
		}
		public KeyValuePair<int, string>? AvaloniaSeriesTimeResolution
		{
			get { return _avaloniaSeriesTimeResolution; }
			set
			{
				// Maps the selected pair to its seconds; clearing the selection falls back to
				// int.MaxValue, the continuous entry.
				if (SetProperty(ref _avaloniaSeriesTimeResolution, value))
				{
					SeriesTimeResolution = _avaloniaSeriesTimeResolution?.Key ?? int.MaxValue;
				}
			}
		}
		public CustomMonitorChartViewModelBase Chart
		{
			get { return _chart; }
			set { SetProperty(ref _chart, value); }
		}
		public string ChartTitle => Chart?.Title ?? "Graph";
		public string ChartDescription => Chart?.Description;
		public bool IsDescriptionVisible => Chart?.IsDescriptionVisible ?? false;
		public string InfoIcon => GuiFramework.ResolveImage("info2.png");
		public MetadataViewModel ActiveMetadata
		{
			get { return _activeMetadata; }
			set
			{
				if (_activeMetadata != value)
				{
					_activeMetadata = value;
					RaisePropertyChanged(nameof(ActiveMetadata));
					RaisePropertyChanged(nameof(IsMonitoringMetadataVisible));
					RaisePropertyChanged(nameof(CommentsAreVisible));
				}
			}
		}
		public bool IsMonitoringMetadataVisible => ActiveMetadata != null;
		/// <summary>
		/// Comments stay visible while a run is active or paused, or while any comments are loaded.
		/// </summary>
		public bool CommentsAreVisible => Monitor.IsRunning ||
			Monitor.IsPaused ||
			this.CommentsViewModel.Items.Any();
		protected static string ToolPrefix => $"CustomMonitoring";
		public string DefaultLogsDirectory => Settings.CustomMonitoringLogDirectory;
		public string LogFilesFilter => $"{ToolPrefix} log files (*.csv)|*.csv";
		public bool PreparingEnvironmentIsRunning 
		{ 
			get
			{
				return _preparingEnvironmentIsRunning;
			} 
			set
			{
				// CanStart is raised even when the value is unchanged, so start buttons re-query
				// on every assignment.
				SetProperty(ref _preparingEnvironmentIsRunning, value);
				RaisePropertyChanged(nameof(CanStart));
			} 
		}
		/// <summary>
		/// Each read builds a new RelayCommand; Run itself checks CanStart, so executing it in a
		/// disallowed state does nothing.
		/// </summary>
		public ICommand StartCommand => new RelayCommand(() => Run());
		public ICommand StartOnceCommand => new RelayCommand(() => Run(isSnapshot: true));
		public ICommand StopCommand => new RelayCommand(() =>
		{
			if (CanStop)
			{
				// Pending comments are flushed into the session before the monitor stops, so they
				// belong to the finished run.
				Session.Comments = this.CommentsViewModel.Flush();
				Monitor.Stop();
			}
		});
		public ICommand PauseCommand => new RelayCommand(() =>
		{
			if (CanPause)
			{
				Monitor.Pause();
			}
		});
		public ICommand BrowseLogPathCommand => new RelayCommand(() =>
		{
			try
			{
				// Opens the configured log folder through the shell; any failure is shown to the
				// user in an alert.
				Process.Start(new ProcessStartInfo(Settings.CustomMonitoringLogDirectory) { UseShellExecute = true });
			}
			catch (Exception e)
			{
				DialogBox.AlertError(e.Message);
			}
		});
		public ICommand LoadLogFileCommand => new RelayCommand(async () =>
		{
			try
			{
				//File Access
				string logFile = DialogBox.ShowLoadFileDialog("Load Log File", LogFilesFilter, string.IsNullOrEmpty(LogsDirectory) ? DefaultLogsDirectory : LogsDirectory);
				// Cancelling the dialog returns before the busy flag is set.
				if (string.IsNullOrEmpty(logFile))
				{
					return;
				}
				LogsDirectory = Path.GetDirectoryName(logFile);
				PreparingEnvironmentIsRunning = true;

				// Only the RnD edition checks for encrypted logs; EncDec.ReadFile reports through
				// isEncripted whether the file was encrypted.
				if(ValUEEnv.Edition.IsRnD())
				{
					var isEncripted = false;
					var logText = await Task.Run(() => EncDec.ReadFile(logFile, out isEncripted));
					if (isEncripted)
					{
						if (DialogBox.Confirm("You are trying to load encrypted report. Do you want to create decrypted copy of report and open it instead?", DialogButtons.YesNo) == DialogResult.Yes)
						{
							// The copy sits beside the original with a _plaintext suffix, e.g.
							// run.csv becomes run_plaintext.csv, and is loaded instead; declining
							// keeps the original path.
							var decryptedFilePath = Path.Combine(
								LogsDirectory,
								Path.GetFileNameWithoutExtension(logFile) + "_plaintext" + Path.GetExtension(logFile)
								);
							File.WriteAllText(decryptedFilePath, logText);
							logFile = decryptedFilePath;
							Logs.Default.Info("Decrypted copy path: \"" + decryptedFilePath + "\"");
						}
					}
				}

				List<CustomMonitorSeries> logItems = await Task.Run(() =>
				{
					// Loading and matching run on a worker thread; the series of every loaded item
					// are flattened into one sequence.
					IEnumerable<CustomMonitorSeries> allSeries = new CustomMonitorLogLoader().LoadLog(logFile).SelectMany(x => x.Series);

					CustomMonitorConfig config = ActiveConfig?.Config;
					// Counts repeats per series name: the first series named A gets 0 and each
					// later one increments, so only the second and later series of a name call
					// PatchColor.
					Dictionary<string, int> counters = new Dictionary<string, int>();
					foreach (var item in allSeries)
					{
						if (!counters.ContainsKey(item.Name))
						{
							counters[item.Name] = 0;
						}
						else
						{
							counters[item.Name]++;
						}

						CustomMonitorTargetConfig targetConfig;
						// A series takes scale, averaging, accumulation, sample offset and color
						// from the active config's target of the same name; a missing scale
						// becomes 1.0, and without a config or a match the series keeps what the
						// log gave it.
						targetConfig = config?.Targets?.FirstOrDefault(x => x.Name == item.Name);
						if (targetConfig != null)
						{
							item.Scale = targetConfig.Scale ?? 1.0;
							item.Target.Average = targetConfig.Average;
							item.Target.Accumulate = targetConfig.Accumulate;
							item.Target.SamplesOffset = targetConfig.SamplesOffset;
							item.Target.Color = targetConfig.Color;
							if (counters.ContainsKey(item.Name)
							&& counters[item.Name] > 0)
							{
								item.Target.PatchColor();
							}
						}
					}

					// Grouping by name puts series of the same name next to each other, ordered by
					// first appearance of the name, e.g. A, B, A becomes A, A, B.
					var groups = allSeries.GroupBy(
						x => x.Name,
						x => x,
						(key, group) => new
						{
							Key = key,
							Series = group.ToList()
						}).SelectMany(x => x.Series);
					return groups.ToList();
				});
				// Metadata and comments are read from the folder of the chosen log file.
				var metadata = CustomMonitorMetadataManager.LoadMetadata(LogsDirectory);
				this.CommentsViewModel.Clear();
				var comments = CustomMonitorUserCommentsManager.LoadComments(LogsDirectory);
				if (comments != null)
				{
					this.CommentsViewModel.Set(comments);
					// Comments become their own series marked IsComments, one point per comment
					// with its timestamp and its text as label.
					CustomMonitorSeries series = new(new CustomMonitorTargetConfig { Name = "Comments" }, string.Empty, string.Empty, string.Empty) { IsComments = true };
					foreach (CustomMonitorUserComment comment in comments)
					{
						series.AddLast(new CustomMonitorPoint() { Timestamp = comment.Timestamp, Label = comment.Text });
					}
					logItems.Add(series);
				}

				// Updates to UI
				InvokeUI(() =>
				{
					// The backing field is cleared directly so the setter does not run: the
					// recent-config setting is kept, and the chart built from the log is not
					// replaced by a config chart.
					_activeConfig = null;
					RaisePropertyChanged(nameof(ActiveConfig));
					Chart = CreateChart(logFile, logItems);
					ActiveMetadata = metadata != null ? new MetadataViewModel(metadata) : null;
				});
				OnLogsLoaded();
			}
			catch (Exception e)
			{
				// Errors are only logged; the finally block clears the busy flag on every path,
				// including the early return.
				Logs.Default.Error("Failed to load monitoring log data", e);
			}
			finally
			{
				PreparingEnvironmentIsRunning = false;
			}
		});
		public ICommand FakeCommand => new RelayCommand(() => { });
		public ICommand SetParametersToDefaultCommand => new RelayCommand(() =>
		{
			DurationMinutes = 60;
			SamplingIntervalMS = 1000;
			// Set first so the lookup below finds the int.MaxValue entry, which the constructor's
			// list contains.
			SeriesTimeResolution = int.MaxValue;
			AvaloniaSeriesTimeResolution = SeriesTimeResolutions.First(x => x.Key == SeriesTimeResolution);
		});
		public ICommand AddCustomConfigCommand => new RelayCommand(() =>
		{
			string filePath = string.Empty;
			try
			{
				filePath = DialogBox.ShowLoadFileDialog("Monitoring Config File (*.xml)|*.xml");
				if (string.IsNullOrEmpty(filePath))
				{
					return;
				}
				// AddOrReloadConfig returns null when the file fails to load, which leaves no
				// active config selected.
				ActiveConfig = AddOrReloadConfig(filePath);
			}
			catch (Exception e)
			{
				Logs.Default.Error($"Failed to load monitoring config file {filePath}.", e);
			}
		});
		public ICommand EditSelectedConfigCommand => new RelayCommand(() =>
		{
			if (CanEditAndSaveActiveConfig)
			{
				// Opening xml configuration file
				string[] filesToOpen = [ActiveConfig.FilePath, ActiveConfig.Script.FileExists
					? ActiveConfig.Script.Path
					: string.Empty];

				string[] knownProcesses =
				[
					@"C:\Program Files\Microsoft VS Code\Code.exe",
					@"C:\Program Files (x86)\Microsoft VS Code\Code.exe",
					@"C:\Users\" + Environment.UserName + "\\AppData\\Local\\Programs\\Microsoft VS Code\\Code.exe",
					@"C:\Program Files\Notepad++\notepad++.exe",
					@"C:\Program Files (x86)\Notepad++\notepad++.exe",
					@"notepad"
				];

				// Editors are tried in this order and the first one that starts ends the command;
				// entries with a full path are skipped when that executable is missing.
				foreach (string processPath in knownProcesses)
				{
					try
					{
						// The notepad entry is started once per file, while the other editors get
						// all quoted paths on one command line.
						if (processPath == "notepad")
						{
							foreach (string file in filesToOpen)
							{
								Process.Start(new ProcessStartInfo(processPath, $"\"{file}\""));
							}
						}
						else
						{
							if (!File.Exists(processPath))
							{
								continue;
							}
							Process.Start(new ProcessStartInfo(processPath, string.Join(" ", filesToOpen.Select(x => $"\"{x}\""))) { UseShellExecute = false });
						}
					}
					catch (Exception e)
					{
						// A failed start moves on to the next editor instead of ending the
						// command.
						Logs.Default.Debug($"Failed to open file(s) using \"{processPath}\".", e);
						continue;
					}

					return;
				}

				// Reached only when no editor could be started.
				Logs.Default.Warn($"Failed to open config file in the following tools - '{string.Join(", ", knownProcesses)}'");
			}
		});
		public ICommand ReloadSelectedConfigCommand => new RelayCommand(() =>
		{
			if (CanEditAndSaveActiveConfig)
			{
				// The reload returns a new view model instance, so the ActiveConfig setter sees a
				// change and rebuilds chips and chart.
				ActiveConfig = AddOrReloadConfig(ActiveConfig.FilePath);
			}
		});
		public ICommand OpenActiveConfigFolderCommand => new RelayCommand(() =>
		{
			try
			{
				if (ActiveConfigIsValid)
				{
					// Opens the folder that contains the active config file through the shell;
					// failures are logged as warnings.
					Process.Start(new ProcessStartInfo { FileName = Path.GetDirectoryName(ActiveConfig.FilePath), UseShellExecute = true });
				}
			}
			catch (Exception ex)
			{
				Logs.Default.Warn("Failed to open Active Configuration Folder", ex);
			}
		});
		public ICommand ActivateAllChipsCommand => new RelayCommand(() =>
		{
			ApplyFilterToChips(x => true);
		});
		public ICommand DeactivateAllChipsCommand => new RelayCommand(() =>
		{
			ApplyFilterToChips(x => false);
		});
		public ICommand ActivateLocalChipsCommand => new RelayCommand(() =>
		{
			ApplyFilterToChips(x => x.IsLocal);
		});
		/// <summary>
		/// Chip list changes coming from event subscriptions are applied on the UI thread, followed
		/// by a full control refresh.
		/// </summary>
		protected void HandleChipsChanged() => InvokeUI(() =>
		{
			RefreshChips();
			UpdateControls();
		});
		protected virtual void RefreshChips()
		{
			IEnumerable<Chip> chips = Enumerable.Empty<Chip>();
			CustomMonitorConfigViewModel config = ActiveConfig;
			if (config != null)
			{
				// Only Privito chips other than TMon that the active config supports are listed.
				// With no active config, the list becomes empty.
				chips = Host.Instance.Chips
					.Where(x =>
						x.Family.IsPrivitoChip() &&
						x.Family != ChipFamily.TMon &&
						config.SupportsFamily(x.Family));
			}
			// Sync is given the filtered chips, a match test by chip reference and a factory that
			// creates a CustomMonitorChipViewModel for chips not yet listed.
			Sync(chips, Chips, (chip, vm) => chip == vm.Chip, chip => new CustomMonitorChipViewModel(chip, this));
		}
		/// <summary>
		/// Raises notifications for every state-dependent property; the chart is updated before
		/// Chart is raised, and skipSeriesUpdate reaches the chart last, which the pause and finish
		/// handlers set to true.
		/// </summary>
		public virtual void UpdateControls(bool skipSeriesUpdate = false)
		{
			RaisePropertyChanged(nameof(Chips));
			RaisePropertyChanged(nameof(CanStart));
			RaisePropertyChanged(nameof(CanStop));
			RaisePropertyChanged(nameof(CanPause));
			RaisePropertyChanged(nameof(MonitoringIsNotRunning));
			RaisePropertyChanged(nameof(SeriesTimeResolution));
			RaisePropertyChanged(nameof(CanEditAndSaveActiveConfig));
			RaisePropertyChanged(nameof(ActiveConfig));
			Chart?.Update();
			RaisePropertyChanged(nameof(Chart));
			RaisePropertyChanged(nameof(ChartTitle));
			RaisePropertyChanged(nameof(ChartDescription));
			RaisePropertyChanged(nameof(IsDescriptionVisible));
			RaisePropertyChanged(nameof(ActiveMetadata));
			RaisePropertyChanged(nameof(IsMonitoringMetadataVisible));
			RaisePropertyChanged(nameof(CommentsAreVisible));
			Chart?.HandleUpdateControls(skipSeriesUpdate);
		}
		public void InitLogs()
		{
			Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			// The name combines the tool prefix, the local start time, the entry assembly version
			// in two-digit parts (3.7.12 gives Ver_03_07_12) and the chart name, so Chart must be
			// set before this runs.
			CurrentLogFolderName = $"{ToolPrefix}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}_Ver_{version.Major:D2}_{version.Minor:D2}_{version.Build:D2}_{Chart.Name}";
			CurrentLogFolderPath = Path.Combine(DefaultLogsDirectory, CurrentLogFolderName);
			if (!Directory.Exists(CurrentLogFolderPath))
			{
				Directory.CreateDirectory(CurrentLogFolderPath);
			}
			// The csv log and png image are placed inside the run folder and take the folder's
			// name.
			CurrentLogFileName = Path.Combine(CurrentLogFolderPath, $"{CurrentLogFolderName}.csv");
			CurrentPngFileName = Path.Combine(CurrentLogFolderPath, $"{CurrentLogFolderName}.png");
		}
		/// <summary>
		/// Returns the given path unchanged, or for null or empty the current run's png path,
		/// creating the run's log folder first when none has been set up.
		/// </summary>
		public string ResolveImageFilePathName(string filePath = null)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				if (string.IsNullOrEmpty(CurrentLogFolderPath) || string.IsNullOrEmpty(CurrentLogFolderName))
				{
					InitLogs();
				}
				filePath = CurrentPngFileName;
			}
			return filePath;
		}
		private void Monitoring_Started() => InvokeUI(() => UpdateControls());
		private void Monitoring_Paused() => InvokeUI(() => UpdateControls(skipSeriesUpdate: true));
		protected void Monitoring_Finished()
		{
			InvokeUI(() =>
			{
				// A finished run saves its chart image to the default path before controls are
				// refreshed without updating series.
				Chart?.SaveChart(filePath: null);
				UpdateControls(skipSeriesUpdate: true);
			});
		}
		protected virtual void Monitoring_SamplesReceived(IEnumerable<CustomMonitorSample> frames)
		{
			// Frames are applied on the UI thread, skipping null entries, and MinMaxChanged runs
			// once per batch rather than once per frame.
			InvokeUI(() =>
			{
				foreach (CustomMonitorSample frame in frames)
				{
					if (frame != null)
					{
						Chart?.HandleDataFrame(frame);
					}
				}
				Chart?.MinMaxChanged();
			});
			// The chart also gets the whole batch outside InvokeUI, on the thread that raised the
			// event.
			Chart?.OnSampleReceived(frames);
		}
		private void LoadConfigs()
		{
			try
			{
				// Every xml file in the MonitoringConfigs folder under the local directory is
				// loaded; single-file failures are logged by AddOrReloadConfig, while a missing
				// folder ends in the warning below.
				string path = System.IO.Path.Combine(Settings.LocalDirectory, "MonitoringConfigs");
				foreach (var file in Directory.GetFiles(path, "*.xml"))
				{
					AddOrReloadConfig(file);
				}
			}
			catch (Exception e)
			{
				Logs.Default.Warn("Failed to Load Monitoring Configurations", e);
			}
		}
		private CustomMonitorConfigViewModel AddOrReloadConfig(string path)
		{
			try
			{
				// Entries are matched by exact path string.
				CustomMonitorConfigViewModel vm = Configs.FirstOrDefault(x => x.FilePath == path);
				if (vm != null)
				{
					// Reload the same entry
					CustomMonitorConfigViewModel updatedVM = new CustomMonitorConfigViewModel(path);
					// A reloaded entry is removed and re-added, so it moves to the end of Configs.
					Configs.Remove(vm);
					Configs.Add(updatedVM);
					Logs.Default.Info($"Configuration - '{path}' updated");
					return updatedVM;
				}
				else
				{
					// Add a new entry
					CustomMonitorConfigViewModel newVM = new CustomMonitorConfigViewModel(path);
					Configs.Add(newVM);
					Logs.Default.Info($"Configuration - '{path}' loaded");
					return newVM;
				}
			}
			catch (Exception e)
			{
				Logs.Default.Error($"Failed to load configuration - '{path}'", e);
				// Returns null on failure, so callers assigning the result to ActiveConfig clear
				// the selection.
				return default;
			}
		}
		public void BuildScopes_OnChipSelectionChanged()
		{
			// Synchronous variant: the chart is rebuilt and its items refreshed on the calling
			// thread, with the busy flag set around the work.
			IEnumerable<CustomMonitorChipViewModel> chips = Chips.Where(x => x.IsActive);
			PreparingEnvironmentIsRunning = true;
			BuildScopesInternal(chips);
			Chart?.RefreshItems(chips);
			UpdateControls();
			PreparingEnvironmentIsRunning = false;
		}
		public void BuildScopes_OnActiveConfigChanged_Async()
		{
			IEnumerable<CustomMonitorChipViewModel> chips = Chips.Where(x => x.IsActive);
			PreparingEnvironmentIsRunning = true;
			BuildScopesInternal(chips);
			// The chart is rebuilt on the calling thread, but filling its items runs on a worker
			// thread under the chart's lock; the continuation runs whether or not that task
			// succeeded and clears the busy flag on the UI thread.
			Task.Run(() =>
			{
				Chart?.RefreshItemsWithLock(chips);
			}).ContinueWith((t) =>
				InvokeUI(() =>
				{
					UpdateControls();
					PreparingEnvironmentIsRunning = false;
				})
			);
		}
		protected void BuildScopesInternal(IEnumerable<CustomMonitorChipViewModel> chips)
		{
			CustomMonitorConfig config = ActiveConfig?.Config;
			if (config == null)
			{
				return;
			}
			// Only the first scope of the config is charted; a config with no scopes passes null
			// to the factory, and with no active config the current chart stays as is.
			this.Chart = CreateChart(config.Scopes
				.FirstOrDefault());
		}
		protected void ApplyFilterToChips(Func<CustomMonitorChipViewModel,bool> predicate)
		{
			foreach (CustomMonitorChipViewModel chip in Chips)
			{
				// Each chip's IsActive is overwritten with the predicate's result, e.g. x =>
				// x.IsLocal activates local chips and deactivates all others.
				chip.IsActive = predicate(chip);
			}
			UpdateControls();
		}
		private async void Run(bool isSnapshot = false)
		{
			if (CanStart)
			{
				try
				{
					PreparingEnvironmentIsRunning = true;
					// Resuming from pause reuses the existing Session with its comments, chart
					// data and log file; only a fresh start clears them and builds a new session.
					if (!Monitor.IsPaused)
					{
						this.CommentsViewModel.Clear();
						Chart?.ClearAllItemsCommand.Execute(null);
						// The session is built on a worker thread; InitLogs runs after Configure,
						// and the log file and output settings are copied from the active config
						// afterwards.
						await Task.Run(() =>
						{
							IEnumerable<CustomMonitorChipViewModel> activeChips = Chips.Where(x => x.IsActive);
							Session = new CustomMonitorSession
							{
								Duration = DurationMinutes,
								SamplingIntervalMS = SamplingIntervalMS,
								IsSnapshot = isSnapshot,
								ScriptInfo = ActiveConfig.Script,
								Metadata = ActiveMetadata?.Metadata,
								ChipSessions = CreateSessions(activeChips, Chart),
							};
							Monitor.Configure(Session);
							InitLogs();
							Session.LogFile = CurrentLogFileName;
							Session.EncryptOutput = ActiveConfig.Config.EncryptOutput;
							Session.TimestampFormat = ActiveConfig.Config.TimestampFormat;
							Session.NoValue = ActiveConfig.Config.NoValue;
						});
					}
					// StartAsync is not awaited, so the finally block clears the busy flag once
					// the start has been requested.
					Monitor.StartAsync(Session);
				}
				catch (Exception e)
				{
					Logs.Default.Error("Failed to run Monitoring", e);
				}
				finally
				{
					PreparingEnvironmentIsRunning = false;
				}
			}
		}
		/// <summary>
		/// Builds one agent session per chip in two passes so that every session carries the same
		/// target names in the same order.
		/// </summary>
		private List<CustomMonitorAgentSession> CreateSessions(IEnumerable<CustomMonitorChipViewModel> chips, CustomMonitorChartViewModelBase chart)
		{
			var tempSessions = new List<CustomMonitorAgentSession>();
			foreach (CustomMonitorChipViewModel chip in chips)
			{
				CustomMonitorAgentSession sessionTemp = new CustomMonitorAgentSession(chip.Chip);
				tempSessions.Add(sessionTemp);
				List<CustomMonitorHandlerInfo> defaultHandlers = ActiveConfig.Config.DefaultHandlers;
				if (defaultHandlers.Any())
				{
					sessionTemp.AddDefaultHandlers(defaultHandlers);
				}
				IEnumerable<CustomMonitorTargetConfig> targetsTemp = chart.GetTargets(chip);
				if (targetsTemp.Any())
				{
					sessionTemp.AddTargets(targetsTemp);
				}
			}

			// 1. Union all chip Targets 
			var names = tempSessions.SelectMany(x => x.Targets.Select(y => y.Name)).Distinct().ToList();

			// 2. Merge Target Values from Backend and *Chart
			var sessions = new List<CustomMonitorAgentSession>();
			// Second pass: a chip lacking a shared target name gets an inactive placeholder, e.g.
			// chip 1 with A, B and chip 2 with B, C both end up with A, B, C, where chip 2's A is
			// inactive.
			foreach (var chip in chips)
			{
				CustomMonitorAgentSession session = new CustomMonitorAgentSession(chip.Chip);
				sessions.Add(session);
				List<CustomMonitorHandlerInfo> defaultHandlers = ActiveConfig.Config.DefaultHandlers;
				if (defaultHandlers.Any())
				{
					session.AddDefaultHandlers(defaultHandlers);
				}
				CustomMonitorAgentSession tempSession = tempSessions.FirstOrDefault(x => x.Chip == chip.Chip);
				// Sync the union of chip targets with config targets
				var targets = new List<CustomMonitorTargetConfig>();
				foreach (var name in names)
				{
					CustomMonitorTargetConfig target = tempSession.Targets.Find(x => x.Name.Equals(name));
					if (target == null)
					{
						target = new CustomMonitorTargetConfig() { Name = name, IsActive = false };
					}
					targets.Add(target);
				}
				if (targets.Any())
				{
					session.AddTargets(targets);
				}
			}
			return sessions;
		}
		/// <summary>
		/// Virtual hook run after a log load; it refreshes chart-related bindings and then lets the
		/// chart react to the loaded log.
		/// </summary>
		protected virtual void OnLogsLoaded()
		{
			RaisePropertyChanged(nameof(Chart));
			RaisePropertyChanged(nameof(ChartTitle));
			RaisePropertyChanged(nameof(ChartDescription));
			RaisePropertyChanged(nameof(IsDescriptionVisible));
			RaisePropertyChanged(nameof(ActiveMetadata));
			RaisePropertyChanged(nameof(IsMonitoringMetadataVisible));
			RaisePropertyChanged(nameof(CommentsAreVisible));
			Chart.HandleLogsLoaded();
		}
	}
}
