/*
 * Holds the editable logging options: which discovery and device logs are written, their formats,
 * limits on user log messages and where log files go and how many are kept. Each value is a
 * notifying property, with the number limits checked by range validators. A folder browse command
 * lets the user pick the log directory. Like the other pages, it is filled and saved by visitors
 * through Accept.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValUE.Common.Settings;
using ValUE.ViewModels.Validators;
using Tools.Mvvm;
using ValUE.Common.Utilities;
using Privito.Common.Notifying;

namespace ValUE.ViewModels.Options
{
    public class OptionsLoggingViewModel : OptionsViewModelBase
    {
        private bool _discoveryLogging;
        public bool DiscoveryLogging
        {
            get { return _discoveryLogging; }
            set { SetProperty(ref _discoveryLogging, value); }
        }

        private string _logFilesDirectory;

        public string LogFilesDirectory
        {
            get { return _logFilesDirectory; }
            set { SetProperty(ref _logFilesDirectory, value); }
        }

        /// <summary>
        /// A new list of enum values with their descriptions is built on every read, to feed a
        /// selection box.
        /// </summary>
        public List<ValueDescription> VcpLogFormatSource => new List<ValueDescription>(EnumHelper<VcpLogFormat>.GetAllValuesAndDescriptions());

        private VcpLogFormat _vcpLogFormat;

        public VcpLogFormat VcpLogFormat
        {
            get { return _vcpLogFormat; }
            set { SetProperty(ref _vcpLogFormat, value); }
        }

        private bool _ayalonHifLogging;
        public bool AyalonHifLogging
        {
            get { return _ayalonHifLogging; }
            set { SetProperty(ref _ayalonHifLogging, value); }
        }

        public List<ValueDescription> APhyAppLogFormatSource => new List<ValueDescription>(EnumHelper<APhyAppLogFormat>.GetAllValuesAndDescriptions());

        private APhyAppLogFormat _aphyAppLogFormat;

        public APhyAppLogFormat APhyAppLogFormat
        {
            get { return _aphyAppLogFormat; }
            set { SetProperty(ref _aphyAppLogFormat, value); }
        }

        private bool _aphySdkFunctionsLogging;
        public bool APhySdkFunctionsLogging
        {
            get { return _aphySdkFunctionsLogging; }
            set { SetProperty(ref _aphySdkFunctionsLogging, value); }
        }

        private int _maxUserLogMessages;
        /// <summary>
        /// At least one message must be kept, up to 65535.
        /// </summary>
        [UIntValidator(1, 65535)]
        public int MaxUserLogMessages
        {
            get { return _maxUserLogMessages; }
            set { SetProperty(ref _maxUserLogMessages, value); }
        }

        private int _maxUserLogMessageLength;
        /// <summary>
        /// Messages can't be cut shorter than 50 characters.
        /// </summary>
        [UIntValidator(50, 65535)]
        public int MaxUserLogMessageLength
        {
            get { return _maxUserLogMessageLength; }
            set { SetProperty(ref _maxUserLogMessageLength, value); }
        }

        private ICommand _browseLogFilesDirectoryCommand;
        public ICommand BrowselogFilesDirectoryCommand
        {
            get
            {
                // The command is created on first use and the same instance is returned
                // afterwards.
                return _browseLogFilesDirectoryCommand ?? (_browseLogFilesDirectoryCommand = new RelayCommand(ChoiceLogFilesDirectory));
            }
        }

        /// <summary>
        /// Runs as a command handler, so it is async void. It opens the folder dialog starting at
        /// the current directory.
        /// </summary>
        private async void ChoiceLogFilesDirectory()
        {
            string path = await GuiFramework.ShowFolderBrowserDialogAsync(LogFilesDirectory);

            // A blank result, as when the dialog is closed without a choice, leaves the current
            // directory as it was.
            if (!string.IsNullOrWhiteSpace(path))
            {
                LogFilesDirectory = path;
            }
        }

        private int _logFilesNumber;
        /// <summary>
        /// Between 1 and 65535 log files may be kept.
        /// </summary>
        [UIntValidator(1, 65535)]
        public int LogFilesNumber
        {
            get { return _logFilesNumber; }
            set { SetProperty(ref _logFilesNumber, value); }
        }


        public OptionsLoggingViewModel() : base("Logging and Info") { }

        public override void Accept(ViewModelVisitor visitor) { visitor.Visit(this); }

    }
}
