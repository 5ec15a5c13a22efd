/*
 * Drives the firmware logger of one chip from the UI: it holds the duration and interval inputs,
 * starts and stops logging, reads log history and opens the log folder. Event subscriptions
 * filtered on this chip and its FwLogger keep the running state, byte count and enabled state
 * current. When a firmware version change makes the logger unavailable, a running capture is
 * stopped.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Logger;
using ValUE.Common.Settings;
using ValUE.ViewModels.Validators;
using Privito.Common;
using Privito.Common.Notifying;

namespace ValUE.ViewModels
{
    public class FirmwareLoggerViewModel : ViewModelBaseExtended
    {
        private int _capturedBytes;

        public Chip Chip { get; }

        /// <summary>
        /// Duration is passed to the logger only while this flag is true.
        /// </summary>
        private bool _isDurationEnabled = true;
        private uint _duration = 1;
        private uint _interval = 30;
        private string _blockedMessage = string.Empty;

        public FirmwareLoggerViewModel(Chip chip)
        {
            Chip = chip;
            InitEvents();
        }

        private void InitEvents()
        {
            // Each filter matches by this chip or its FwLogger instance, so events from other
            // chips are ignored.
            PubSubEvents.EventAggregator.Subscribe<ChipChangedEvent>(e => e.Chip == Chip && e.Property == nameof(Chip.FirmwareVersion), e => HandleChipFirmwareChanged());
            PubSubEvents.EventAggregator.Subscribe<TaskStartedEvent>(e => e.Task == Chip.FwLogger, e => UpdateOperationControls());
            PubSubEvents.EventAggregator.Subscribe<TaskFinishedEvent>(e => e.Task == Chip.FwLogger, e => UpdateOperationControls());
            PubSubEvents.EventAggregator.Subscribe<TaskProgressChangedEvent>(e => e.Task == Chip.FwLogger, e => HandleLoggerProgressChanged());
        }

        public bool IsEnabled
        {
            get
            {
                // Reading this property also sets BlockedMessage when the feature is unavailable;
                // the enabled case leaves BlockedMessage unchanged.
                if (!Chip.FwLogger.IsEnabled)
                {
                    BlockedMessage = Common.Resources.CommonStrings.DisableGuiMessage_FeatureIsNotSupported;

                    return false;
                }

                return true;
            }
        }

        public bool IsDurationEnabled
        {
            get => _isDurationEnabled;
            set => SetProperty(ref _isDurationEnabled, value);
        }

        [UIntValidator(1, 9999)]
        public uint Duration
        {
            get => _duration;
            set => SetProperty(ref _duration, value);
        }

        [UIntValidator(0, 999)]
        public uint Interval
        {
            get => _interval;
            set => SetProperty(ref _interval, value);
        }

        public string BlockedMessage
        {
            get => _blockedMessage;
            set => SetProperty(ref _blockedMessage, value);
        }

        public int CapturedBytes
        {
            get => _capturedBytes;
            set => SetProperty(ref _capturedBytes, value);
        }

        public bool IsRunning
        {
            get => Chip.FwLogger.IsRunning;
        }

        public bool IsStopped
        {
            get => !IsRunning;
        }

        public ICommand StartCommand
        {
            get { return new RelayCommand(Start); }
        }

        private void Start()
        {
            // A start request is ignored while a capture is running.
            if (IsStopped)
            {
                var fileFullPath = FirmwareLogger.CombineFilePath(Chip);
                // With the duration switched off, -1 is cast to uint, which gives 4294967295
                // (uint.MaxValue) as the duration argument.
                Chip.FwLogger.Start((uint)(IsDurationEnabled ? (int)Duration : -1), Interval, fileFullPath);
            }
        }

        public ICommand StopCommand
        {
            get { return new RelayCommand(Stop); }
        }

        private void Stop()
        {
            Chip.FwLogger.Stop();
        }

        public bool CanReadLogHistory => Chip.FwLogger.IsEnabledLogHistory;

        public ICommand ReadLogHistoryCommand
        {
            get { return new RelayCommand(ReadLogHistory); }
        }

        private void ReadLogHistory()
        {
            // History reading runs on a thread-pool task, so the command returns at once; the task
            // is not kept, so its exceptions are not observed here.
            Task.Run(() =>
            {
                var fileFullPath = FirmwareLogger.CombineFilePath(Chip);
                Chip.FwLogger.ReadLogHistory(fileFullPath);
            });
        }

        public ICommand OpenLogFolderCommand
        {
            get { return new RelayCommand(OpenLogFolder); }
        }

        private void OpenLogFolder()
        {
            try
            {
                // UseShellExecute lets the operating system open the directory with its default
                // handler; any failure is shown in an error dialog instead of propagating.
                Process.Start(new ProcessStartInfo(ValUESettings.RifLoggerDirectory) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }
        }

        protected void HandleChipFirmwareChanged()
        {
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(CanReadLogHistory));
            // IsEnabled is read after the notifications, and the logger is stopped only when the
            // feature is no longer available.
            if (!IsEnabled)
            {
                Stop();
            }
        }

        protected void HandleLoggerProgressChanged()
        {
            // The count is copied from the logger on each progress event; assigning it raises
            // CapturedBytes only when it changed.
            CapturedBytes = Chip.FwLogger.BytesRead;
        }

        protected void UpdateOperationControls()
        {
            // Both properties derive from FwLogger.IsRunning, so they are raised together on task
            // start and finish.
            RaisePropertyChanged(nameof(IsRunning));
            RaisePropertyChanged(nameof(IsStopped));
        }
    }
}
