/*
 * Holds three text settings that define number-to-name mappings for setups, boards and devices in
 * UPT files, each checked by a validator with its own upper bound. It also offers a command that
 * opens the settings storage folder in the system shell, showing an error dialog if that fails.
 * Values are loaded and saved by visitors through Accept.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Common.Settings;
using ValUE.ViewModels.Validators;
using Privito.Common.Notifying;

namespace ValUE.ViewModels.Options
{
    public class OptionsUptFileNumberMappingsViewModel : OptionsViewModelBase
    {
        private string _setupMappings;

        /// <summary>
        /// Entries are limited to values up to 0x3FF (1023).
        /// </summary>
        [EnumDefinitionValidator(MaxValue = 0x3FF)]
        public string SetupMappings
        {
            get { return _setupMappings; }
            set { SetProperty(ref _setupMappings, value); }
        }

        private string _boardMappings;

        /// <summary>
        /// Entries are limited to values up to 0xFF (255).
        /// </summary>
        [EnumDefinitionValidator(MaxValue = 0xFF)]
        public string BoardMappings
        {
            get { return _boardMappings; }
            set { SetProperty(ref _boardMappings, value); }
        }

        private string _deviceMappings;

        /// <summary>
        /// Entries are limited to values up to 0xF (15).
        /// </summary>
        [EnumDefinitionValidator(MaxValue = 0xF)]
        public string DeviceMappings
        {
            get { return _deviceMappings; }
            set { SetProperty(ref _deviceMappings, value); }
        }

        public ICommand OpenUptMappingsFolderCommand
        {
            get
            {
                // A new command object is made on each read of the property.
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Shell execution is needed so the folder path is opened by the system
                        // rather than started as a program.
                        Process.Start(new ProcessStartInfo(ValUESettings.SettingsStorageFolder)
                        {
                            UseShellExecute = true
                        });
                    }
                    catch (Exception exception)
                    {
                        // Any failure to open the folder reaches the user as an alert with the
                        // exception message and is not thrown further.
                        DialogBox.AlertError(exception.Message);
                    }
                });
            }
        }

        public OptionsUptFileNumberMappingsViewModel() : base("VA6K UPT File Mapping") { }

        public override void Accept(ViewModelVisitor visitor) { visitor.Visit(this); }
    }

}
