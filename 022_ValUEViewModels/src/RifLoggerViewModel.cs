/*
 * Drives the logger panel of one port. It checks whether logging is possible for the port, starts
 * and stops the port's RifLogger with an optional duration, and reads or writes remote-log
 * settings for each chip that supports them. State is kept in step by event aggregator
 * subscriptions made in the constructor. Port, discovery and chip events re-evaluate availability
 * and the chip list, while logger started, finished and bytes-read events update the buttons and
 * the byte counter. CanStopLogging is the central flag: CanStartLogging and IsDurationTimerEnabled
 * derive from it, so every change to it must be followed by raising those properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using ValUE.Business;
using ValUE.Common;
using ValUE.Common.Resources;
using ValUE.Common.Settings;
using ValUE.ViewModels.Validators;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using Privito.Common.Notifying;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using System.ComponentModel;
using System.Threading.Tasks;
using Tools.Common.Settings;

namespace ValUE.ViewModels
{
	public class RifLoggerViewModel : ViewModelBaseExtended, IDataErrorInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RifLoggerViewModel"/> class.
		/// </summary>
		public RifLoggerViewModel(Port port)
			: this(port, null)
		{
		}

		#region Constructors

		/// <summary>
		/// Creates <see cref="RifLoggerViewModel"/> instance
		/// </summary>
		/// <param name="port">Port object</param>
		public RifLoggerViewModel(Port port, TreeViewModel tree)
		{
			// Tree is null when the one-argument constructor is used.
			this.Port = port;
			Tree = tree;

			// Initialize
			CanStopLogging = false;

			// subscribe for port events 
			InitEvents();

			// update chips
			UpdateChips();

			// sync with logger state
			var logger = Port.RifLogger;
			// If the port's logger is already running, for example started before this view model
			// was created, the buttons start out in the logging state.
			if (logger != null)
			{
				CanStopLogging = logger.IsRunning;
				RaisePropertyChanged("IsDurationTimerEnabled");
				RaisePropertyChanged("CanStartLogging");
				RaisePropertyChanged("CanStopLogging");
				RaisePropertyChanged("LoggerDurationMinutes");
				RaisePropertyChanged("IsLoggerDurationEnabled");
				RaisePropertyChanged("LoggerDurationMinutes");
				RaisePropertyChanged("IsLoggerDurationEnabled");
			}
		}

		/// <summary>
		/// Most subscriptions are filtered to this port. The beacon MAC, user mode and app closing
		/// events have no filter, so they reach every instance.
		/// </summary>
		void InitEvents()
		{
			EventAggregator.Subscribe<PortProtocolChangedEvent>(e => e.Port == Port, e =>
			{
				HandlePortChanged();
				UpdateChips();
			});
			EventAggregator.Subscribe<PortLoggerBeaconMacChangedEvent>(e => { HandlePortChanged(); });
			EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(e => e.Network.Port == Port, e =>
			{
				HandlePortChanged();
				if (e.TopologyChanged)
				{
					UpdateChips();
				}
			});
			// The filter scans every chip of every unit on each chip event. Only a FirmwareVersion
			// change rebuilds the source chip list; other properties just re-evaluate
			// availability.
			EventAggregator.Subscribe<ChipChangedEvent>(e => Port.Units.SelectMany(unit => unit.Chips).Any(chip => chip == e.Chip), e =>
			{
				HandlePortChanged();
				if (e.Property == nameof(Chip.FirmwareVersion))
				{
					UpdateChips();
				}
			});
			// The current per-chip source settings are written to the chips before the UI switches
			// to the logging state.
			EventAggregator.Subscribe<RifLoggerStartedEvent>(e => e.Port == Port, e =>
			{
				ApplyConfiguration();
				OnLoggerStarted(e);
			});
			EventAggregator.Subscribe<RifLoggerFinishedEvent>(e => e.Port == Port, e => OnLoggerFinished());
			EventAggregator.Subscribe<RifLoggerBytesReadEvent>(e => e.Port == Port, e => OnLoggerCapturedBytesChanged(e.TotalBytesRead));
			EventAggregator.Subscribe<UserModeChangedEvent>(e => UpdateUserMode(ValUEEnv.IsAdminMode));
			// Closing the application cancels a running logger through StopLogging.
			EventAggregator.Subscribe<AppClosingEvent>(e => HandleAppExit());
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Shared by ReadConfiguration and ApplyConfiguration. When TryLock fails the request does
		/// nothing, and the guard is released in a continuation that runs however the task ended.
		/// </summary>
		private readonly ThreadSafeGuard _refreshingGuard = new ThreadSafeGuard();

		/// <summary>
		/// Gets current Port
		/// </summary>
		public Port Port { get; }
		public TreeViewModel Tree { get; }

		private string _blockedMessage = string.Empty;
		/// <summary>
		/// The getter has a side effect: it sets BlockedMessage. The checks run in order. The port
		/// must be Serial or WebSocket, and a WebSocket port must not be waiting for a password. A
		/// port that can have an external logger port is always blocked. For example, with an
		/// external port named COM5 it returns false with "Logger is on COM5". When it returns
		/// true, BlockedMessage keeps whatever it last held.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				if (Port.Type != InterfaceType.Serial && Port.Type != InterfaceType.WebSocket)
				{
					BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
					return false;
				}
				if (Port.Type == InterfaceType.WebSocket && Port.Shell.IsPasswordExpected)
				{
					BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
					return false;
				}
				if (Port.CanHaveExternalLoggerPort)
				{
					var externalPort = Port.FindExternalLoggerPort();
					BlockedMessage = externalPort != null ? "Logger is on " + externalPort.Name : "Detecting Logger external COM port...";
					return false;
				}
				return true;
			}
		}

		public string BlockedMessage
		{
			get { return _blockedMessage; }
			set
			{
				SetProperty(ref _blockedMessage, value);
			}
		}
		public bool IsGotoLoggerPortButtonVisible
		{
			get
			{
				return Port.FindExternalLoggerPort() != null;
			}
		}

		/// <summary>
		/// A new RelayCommand is created on every read.
		/// </summary>
		public ICommand GotoLoggerPortCommand { get => new RelayCommand(GotoLoggerPort); }

		private void GotoLoggerPort()
		{
			var externalPort = Port.FindExternalLoggerPort();
			if (externalPort != null)
			{
				var node = Tree.FindNodeByEntity(externalPort);
				node?.NavigateTo();
			}
		}

		/// <summary>
		/// Visible only while an external logger port is possible but not yet found; this is the
		/// same condition RefreshExternalLoggerPort checks.
		/// </summary>
		public bool IsRefreshLoggerPortButtonVisible
		{
			get
			{
				if (Port.CanHaveExternalLoggerPort && Port.FindExternalLoggerPort() == null)
				{
					return true;
				}
				return false;
			}
		}

		public ICommand RefreshLoggerPortCommand { get => new RelayCommand(RefreshExternalLoggerPort); }

		protected void RefreshExternalLoggerPort()
		{
			if (Port.CanHaveExternalLoggerPort && Port.FindExternalLoggerPort() == null)
			{
				// Discovery runs on the thread pool and is not awaited, so the command returns
				// immediately.
				Task.Run(() => { Port.DiscoverExternalLoggerPort(); });
			}
		}

		private bool _isLoggerDurationEnabled = true;
		public bool IsLoggerDurationEnabled
		{
			get
			{
				return _isLoggerDurationEnabled;
			}

			set
			{
				SetProperty(ref _isLoggerDurationEnabled, value);
				// IsDurationTimerEnabled depends on this flag.
				RaisePropertyChanged(nameof(IsDurationTimerEnabled));
			}
		}

		private uint _loggerDurationMinutes = 1;
		public uint LoggerDurationMinutes
		{
			get
			{
				return _loggerDurationMinutes;
			}

			set
			{
				SetProperty(ref _loggerDurationMinutes, value);
			}
		}

		private string _loggerDurationMinutesText = "1";
		/// <summary>
		/// Bound text for the duration; the validator attribute limits it to 1 through 65535.
		/// </summary>
		[UIntStringValidator(1, UInt16.MaxValue)]
		public string LoggerDurationMinutesText
		{
			get
			{
				return _loggerDurationMinutesText;
			}

			set
			{
				// Text is copied into LoggerDurationMinutes only when it changed and HasErrors is
				// false. Otherwise the previous minutes value stays.
				if (SetProperty(ref _loggerDurationMinutesText, value))
				{
					if (!HasErrors)
					{
						LoggerDurationMinutes = Convert.ToUInt32(_loggerDurationMinutesText);
					}
				}
				// Raised even when the text is unchanged, because CanStartLogging depends on
				// HasErrors.
				RaisePropertyChanged(nameof(CanStartLogging));
			}
		}

		private int _loggerCapturedBytes = 0;
		public int LoggerCapturedBytes
		{
			get
			{
				return _loggerCapturedBytes;
			}

			set
			{
				SetProperty(ref _loggerCapturedBytes, value);
			}
		}

		public bool IsDurationTimerEnabled
		{
			get
			{
				// The duration input is editable only while not logging and while the duration
				// option is on.
				return !CanStopLogging && IsLoggerDurationEnabled;
			}
		}

		private bool _forwardToLogger = false;
		public bool ForwardToLogger
		{
			get
			{
				return _forwardToLogger;
			}
			set
			{
				SetProperty(ref _forwardToLogger, value);
			}
		}

		public bool CanStartLogging
		{
			get
			{
				return !CanStopLogging && !HasErrors;
			}
		}

		public bool CanStopLogging { get; protected set; }
		#endregion

		#region Commands

		public ICommand BrowseLogPathCommand => new RelayCommand(BrowseLogPath);

		public ICommand StartLoggingCommand => new RelayCommand(StartLogging);

		public ICommand StopLoggingCommand => new RelayCommand(StopLogging);

		#endregion Commands

		#region Logging

		public bool IsRemoteLogVisible => IsRemoteLogAvailable;

		/// <summary>
		/// True only in admin mode and only when at least one remote-log source chip exists.
		/// </summary>
		public bool IsRemoteLogAdmin
		{
			get
			{
				if (!ValUEEnv.IsAdminMode)
				{
					return false;
				}
				return IsRemoteLogVisible;
			}
		}

		private void StartLogging()
		{
			var logger = Port.RifLogger;
			if (logger == null)
			{
				Debug.Assert(false, "logger instance is null");
				return;
			}

			// A second start while logging is ignored.
			if (CanStopLogging)
			{
				return;
			}

			LoggerCapturedBytes = 0;

			// With a beacon MAC set, the chip is searched across all ports of the container. It
			// matches either by a VCP address whose MAC equals the beacon MAC or by a unique chip
			// id built from the MAC bytes. Without a beacon MAC, the port's local chip is used.
			// FirstOrDefault yields null when nothing matches.
			var sourceChip = Port.LoggerBeaconMac != null ?
				Port.Container.Ports.SelectMany(x => x.Chips).FirstOrDefault(x => (x.Address is VcpNetworkAddress vcpAddress && vcpAddress.Mac == Port.LoggerBeaconMac) || x.UniqueChipId == new Privito.Abstractions.ChipIdentity(Port.LoggerBeaconMac.Bytes)) :
				Port.Chips.Local;
			// ForwardToLogger sends output to the pipe path instead of a per-port log file.
			var path = ForwardToLogger ? RifLogger.PipePath : RifLogger.CombineFilePath(Port.Name, sourceChip, Port.LoggerBeaconMac);
			// A logger that is already running is not restarted, but the UI flags below are still
			// set.
			if (!logger.IsRunning)
			{
				// Duration is in seconds: 5 minutes gives 300, and the maximum of 65535 minutes
				// gives 3,932,100, which still fits an int. With the duration off, -1 is cast to
				// uint, which in the default unchecked context becomes uint.MaxValue.
				uint duration = (uint)(IsLoggerDurationEnabled ? (int)LoggerDurationMinutes * 60 : -1);
				logger.Start(duration, path);
			}

			// The UI switches to the logging state at once rather than waiting for
			// RifLoggerStartedEvent.
			CanStopLogging = true;
			RaisePropertyChanged(nameof(IsDurationTimerEnabled));
			RaisePropertyChanged(nameof(CanStartLogging));
			RaisePropertyChanged(nameof(CanStopLogging));
		}

		protected void OnLoggerStarted(RifLoggerStartedEvent e)
		{
			CanStopLogging = true;
			RaisePropertyChanged(nameof(IsDurationTimerEnabled));
			RaisePropertyChanged(nameof(CanStartLogging));
			RaisePropertyChanged(nameof(CanStopLogging));
			RaisePropertyChanged(nameof(LoggerDurationMinutes));
			RaisePropertyChanged(nameof(IsLoggerDurationEnabled));
		}

		/// <summary>
		/// Only the finished event clears CanStopLogging; StopLogging itself just requests
		/// cancellation.
		/// </summary>
		protected void OnLoggerFinished()
		{
			CanStopLogging = false;
			RaisePropertyChanged(nameof(CanStopLogging));
			RaisePropertyChanged(nameof(CanStartLogging));
			RaisePropertyChanged(nameof(IsDurationTimerEnabled));
		}

		/// <summary>
		/// Cancels only while the view model believes logging is active.
		/// </summary>
		protected void StopLogging()
		{
			if (CanStopLogging)
			{
				Port.RifLogger?.Cancel();
			}
		}

		private void BrowseLogPath()
		{
			try
			{
				// Opens the log directory through the shell; any failure is shown to the user as
				// an error dialog.
				Process.Start(new ProcessStartInfo(ValUESettings.RifLoggerDirectory) { UseShellExecute = true });
			}
			catch (Exception e)
			{
				DialogBox.AlertError(e.Message);
			}
		}

		protected void OnLoggerCapturedBytesChanged(int bytes)
		{
			LoggerCapturedBytes = bytes;
		}

		/// <summary>
		/// Reading IsAvailable in the condition also refreshes BlockedMessage. A running logger is
		/// cancelled once the port becomes unusable or no longer supports the logger.
		/// </summary>
		protected void HandlePortChanged()
		{
			RaisePropertyChanged(nameof(IsAvailable));
			RaisePropertyChanged(nameof(BlockedMessage));
			RaisePropertyChanged(nameof(IsRefreshLoggerPortButtonVisible));
			RaisePropertyChanged(nameof(IsGotoLoggerPortButtonVisible));
			if (!IsAvailable || !Port.RifLoggerIsSupported)
			{
				StopLogging();
			}
		}

		private void HandleAppExit()
		{
			StopLogging();
		}

		#endregion Logging

		#region IDataErrorInfo

		public string Error
		{
			get { return null; }
		}

		/// <summary>
		/// Only "LoggerDurationMinutes" is validated; an empty string means valid. Because the
		/// value is a uint, "&lt;= 0" only matches 0.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				string result = string.Empty;
				if (columnName == "LoggerDurationMinutes")
				{
					if (LoggerDurationMinutes <= 0 || LoggerDurationMinutes > UInt16.MaxValue)
					{
						result = @"Value must be in range from 1 to " + UInt16.MaxValue;
					}
				}
				return result;
			}
		}

		#endregion IDataErrorInfo

		#region Riftracer Editing

		public ICommand RefreshCommand => new RelayCommand(ReadConfiguration);

		/// <summary>
		/// Runs only when remote-log chips exist, and reads each source chip's settings on a
		/// background task. IsAvailable is evaluated on the worker thread, so BlockedMessage may be
		/// set there.
		/// </summary>
		protected void ReadConfiguration()
		{
			if (IsRemoteLogAvailable)
			{
				if (_refreshingGuard.TryLock())
				{
					Task.Run(() =>
					{
						if (IsAvailable)
						{
							var port = Port;
							var activeTransport = port.ActiveTransport;
							var hifApi = new HifApi(activeTransport);
							foreach (var sourceViewModel in SourceChips)
							{
								// Admin mode is passed per chip and read at the moment each chip
								// is processed.
								sourceViewModel.ReadFromChip(hifApi, IsRemoteLogAdmin);
							}
						}
					}).ContinueWith(task => _refreshingGuard.Unlock());
				}
			}
		}

		/// <summary>
		/// Mirrors ReadConfiguration but writes each source's settings. Unlike ReadConfiguration,
		/// it does not check IsAvailable.
		/// </summary>
		private void ApplyConfiguration()
		{
			if (IsRemoteLogAvailable)
			{
				if (_refreshingGuard.TryLock())
				{
					Task.Run(() =>
					{
						var port = Port;
						var activeTransport = port.ActiveTransport;
						var hifApi = new HifApi(activeTransport);
						foreach (var sourceViewModel in SourceChips)
						{
							sourceViewModel.WriteToChip(hifApi, IsRemoteLogAdmin);
						}
					}).ContinueWith(task => _refreshingGuard.Unlock());
				}
			}
		}

		/// <summary>
		/// Drives IsRemoteLogVisible and gates both configuration methods.
		/// </summary>
		public bool IsRemoteLogAvailable => SourceChips.Count > 0;

		private ObservableCollection<RifLoggerSourceViewModel> _chips = new ObservableCollection<RifLoggerSourceViewModel>();
		public ObservableCollection<RifLoggerSourceViewModel> SourceChips { get => _chips; private set => SetProperty(ref _chips, value); }

		/// <summary>
		/// Reconciles SourceChips with the chips that support remote logging. A missing chip gets a
		/// new entry with defaults (0, false, dlInfo), and entries for chips that are gone are
		/// removed. Existing entries are kept, so their edited settings survive a refresh.
		/// </summary>
		private void UpdateChips()
		{
			var availableChips = new System.Collections.Generic.List<Chip>();
			foreach (var unit in Port.Units)
			{
				foreach (var chip in unit.Chips.Where(x => x.SupportsRemoteLog))
				{
					availableChips.Add(chip);
					var model = _chips.SingleOrDefault(x => x.Chip == chip);
					if (model == null)
					{
						model = new RifLoggerSourceViewModel(chip, 0, false, RifLoggerSeverity.dlInfo);
						_chips.Add(model);
					}
				}
			}
			// Removal iterates over a snapshot because the collection is modified inside the loop.
			var chipsToRemove = _chips.ToArray();
			foreach (var chip in chipsToRemove)
			{
				if (availableChips.SingleOrDefault(x => x == chip.Chip) == null)
				{
					_chips.Remove(chip);
				}
			}
			RaisePropertyChanged(nameof(IsRemoteLogVisible));
		}

		/// <summary>
		/// After a switch into admin mode with remote-log chips present, the configuration is
		/// re-read from the chips.
		/// </summary>
		private void UpdateUserMode(bool isAdmin)
		{
			RaisePropertyChanged(nameof(IsRemoteLogAdmin));
			if (IsRemoteLogAdmin)
			{
				ReadConfiguration();
			}
		}

		#endregion Riftracer Editing
	}
}
