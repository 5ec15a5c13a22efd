/*
 * Holds the editable state of the general options page: auto discovery, I2C, Ethernet and APhy
 * discovery, programmer actions, default chip family and extra device info shown in lists. Each
 * setting is a notifying property, some with validator attributes that feed the error state the
 * options dialog checks before it switches page or applies. Values are filled and written back by
 * visitors passed to Accept, not by this class. Several read-only flags hide parts of the page by
 * product edition or operating system, and a few setters raise change events for the flags that
 * depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Common;
using Privito.Abstractions;
using Privito.Common;
using ValUE.Common.Settings;
using ValUE.Common.Utilities;
using ValUE.ViewModels.Validators;
using Privito.Common.Notifying;

namespace ValUE.ViewModels.Options
{
    public class OptionsGeneralViewModel : OptionsViewModelBase
    {
        public string AardvarkDownloadLink = "https://www.totalphase.com/products/aardvark-software-api/";
        public string AardvarkInstallLink = @"https://www.totalphase.com/support/articles/200468316-Aardvark-I2C-SPI-Host-Adapter-User-Manual#s3.6";
        #region  Auto Discovery

        private AutoDiscoveryMode _currentAutoDiscoveryMode;

        public AutoDiscoveryMode CurrentAutoDiscoveryMode
        {
            get { return _currentAutoDiscoveryMode; }
            set
            {
                SetProperty(ref _currentAutoDiscoveryMode, value);
            }
        }

        private int _discoveryInterval;
        /// <summary>
        /// The range applies to the value in seconds that the page shows and edits.
        /// </summary>
        [UIntValidator(0, 65535)]
        public int DiscoveryInterval
        {
            // The field holds milliseconds while the page works in seconds: setting 5 stores 5000,
            // and a stored 2500 reads back as 2 because integer division drops the remainder.
            get { return _discoveryInterval / 1000; }
            set { SetProperty(ref _discoveryInterval, value * 1000); }
        }

        private string _excludedComPorts;
        [ComPortsListValidator]
        public string ExcludedComPorts
        {
            get { return _excludedComPorts; }
            set { SetProperty(ref _excludedComPorts, value); }
        }
        #endregion

        #region Communication

        #region I2C Options

        private I2cDiscoveryMode _i2cDiscoveryMode;
        public I2cDiscoveryMode I2cDiscoveryMode
        {
            get { return _i2cDiscoveryMode; }
            set
            {
                // The two discovery flags below are computed from this mode, so they are
                // re-announced only when the mode actually changed.
                if (SetProperty(ref _i2cDiscoveryMode, value))
                {
                    RaisePropertyChanged(nameof(I2cDiscoveryEnabled));
                    RaisePropertyChanged(nameof(APhyAcmpDiscoveryEnabled));
                }
            }
        }

        public bool I2cSettingsVisible => !ValUEEnv.Edition.IsAPhy();

        /// <summary>
        /// This flag and APhyAcmpDiscoveryEnabled are two views of one enum, so at most one can be
        /// true. Turning this one on switches the mode to Device and turns the other one off.
        /// Turning it off sets Disabled even when APhy was the active mode.
        /// </summary>
        public bool I2cDiscoveryEnabled
        {
            get { return I2cDiscoveryMode == I2cDiscoveryMode.Device; }
            set { I2cDiscoveryMode = value ? I2cDiscoveryMode.Device : I2cDiscoveryMode.Disabled; }
        }

        private string _i2cAddresses;
        [I2cAddressesListValidator]
        public string I2cAddresses
        {
            get { return _i2cAddresses; }
            set { SetProperty(ref _i2cAddresses, value); }
        }
        #endregion

        #region Ethernet
        public bool EthernetDiscoveryEnabledVisible => !ValUEEnv.Edition.IsAPhy();

        private bool _ethernetDiscoveryEnabled;
        public bool EthernetDiscoveryEnabled
        {
            get { return _ethernetDiscoveryEnabled; }
            set { SetProperty(ref _ethernetDiscoveryEnabled, value); }
        }
        #endregion

        #region APhy Options

        private bool _aphyAppDiscoveryEnabled;
        public bool APhyAppDiscoveryEnabled
        {
            get { return _aphyAppDiscoveryEnabled; }
            set { SetProperty(ref _aphyAppDiscoveryEnabled, value); }
        }

        private string _aphyHostAddress;
        [APhyHostAddressValidator]
        public string APhyHostAddress
        {
            get { return _aphyHostAddress; }
            set { SetProperty(ref _aphyHostAddress, value); }
        }

        /// <summary>
        /// Mirrors I2cDiscoveryEnabled for the APhy mode. Clearing it sets the mode to Disabled
        /// whatever the mode was before.
        /// </summary>
        public bool APhyAcmpDiscoveryEnabled
        {
            get { return I2cDiscoveryMode == I2cDiscoveryMode.APhy; }
            set { I2cDiscoveryMode = value ? I2cDiscoveryMode.APhy : I2cDiscoveryMode.Disabled; }
        }

        public IEnumerable<string> APhyAcmpBusSourceList
        {
            get
            {
                // Only these two bus sources are offered, turned into their display text, in this
                // order.
                return new[]
                {
                    APhyAcmpBusSource.Default,
                    APhyAcmpBusSource.Custom
                }.Select(x => x.ToText());
            }
        }

        private APhyAcmpBusSource _aphyAcmpBusSource;
        public APhyAcmpBusSource APhyAcmpBusSource
        {
            get { return _aphyAcmpBusSource; }
            set
            {
                SetProperty(ref _aphyAcmpBusSource, value);
                // Raised on every set, changed or not, because the custom buses field depends on
                // this value.
                RaisePropertyChanged(nameof(APhyAcmpCustomBusesVisible));
            }
        }

        /// <summary>
        /// Shown only in editions that show the APhy settings and only when the custom bus source
        /// is chosen.
        /// </summary>
        public bool APhyAcmpCustomBusesVisible => APhySettingsVisible && _aphyAcmpBusSource == APhyAcmpBusSource.Custom;

        private string _aphyAcmpCustomBuses;
        [I2cBusesListValidator]
        public string APhyAcmpCustomBuses
        {
            get { return _aphyAcmpCustomBuses; }
            set { SetProperty(ref _aphyAcmpCustomBuses, value); }
        }

        public IEnumerable<string> APhyAcmpAddressSourceList
        {
            get
            {
                // Lists every address source as text, but leaves out Default unless the program
                // runs on Linux.
                return Enum.GetValues(typeof(APhyAcmpAddressSource)).Cast<APhyAcmpAddressSource>()
                    .Where(x => x != APhyAcmpAddressSource.Default || ValUEEnv.IsLinux)
                    .Select(x => x.ToText());
            }
        }

        private APhyAcmpAddressSource _aphyAcmpAddressSource;
        public APhyAcmpAddressSource APhyAcmpAddressSource
        {
            get { return _aphyAcmpAddressSource; }
            set
            {
                SetProperty(ref _aphyAcmpAddressSource, value);
                // Keeps the visibility of the custom addresses box in step with the chosen source.
                RaisePropertyChanged(nameof(APhyAcmpCustomAddressesVisible));
            }
        }

        public bool APhyAcmpCustomAddressesVisible => APhySettingsVisible && _aphyAcmpAddressSource == APhyAcmpAddressSource.Custom;

        public string APhyAcmpCustomAddressesDescription => APhyAcmpCustomAddressesSetting.FormatDescription;

        private string _aphyAcmpCustomAddresses;
        [APhyAcmpAddressesValidator]
        public string APhyAcmpCustomAddresses
        {
            get { return _aphyAcmpCustomAddresses; }
            set { SetProperty(ref _aphyAcmpCustomAddresses, value); }
        }
        #endregion

        #endregion

        #region Programmer

        public bool ProgrammerSettingsVisible => !ValUEEnv.Edition.IsCts();

        private bool _showEmptyPorts;
        public bool ShowEmptyPorts
        {
            get { return _showEmptyPorts; }
            set { SetProperty(ref _showEmptyPorts, value); }
        }

        private bool _eraseSelected;
        public bool EraseSelected
        {
            get { return _eraseSelected; }
            set { SetProperty(ref _eraseSelected, value); }
        }

        private bool _burnSelected;
        public bool BurnSelected
        {
            get { return _burnSelected; }
            set { SetProperty(ref _burnSelected, value); }
        }

        private bool _verifySelected;
        public bool VerifySelected
        {
            get { return _verifySelected; }
            set { SetProperty(ref _verifySelected, value); }
        }

        /// <summary>
        /// The sounds option needs both the programmer section to be visible and Windows.
        /// </summary>
        public bool ProgrammerSoundsEnabledVisible => ProgrammerSettingsVisible && ValUEEnv.IsWin;

        private bool _soundsEnabled;

        public bool SoundsEnabled
        {
            get { return _soundsEnabled; }
            set { SetProperty(ref _soundsEnabled, value); }
        }

        #endregion

        #region Default Settings

        public bool DefaultFamilyVisible => ValUEEnv.Edition.IsDefaultOrRnD();

        /// <summary>
        /// Offers the official names of the public families only.
        /// </summary>
        public IEnumerable<string> FamilyList => UptFamilies.Public.Select(x => x.GetOfficialName());

        /// <summary>
        /// VA6K is used until a visitor loads a stored value.
        /// </summary>
        private ChipFamily _defaultFamily = ChipFamily.VA6K;
        public ChipFamily DefaultFamily
        {
            get { return _defaultFamily; }
            set
            {
                SetProperty(ref _defaultFamily, value);
            }
        }
        #endregion

        #region Additional Device Info

        public bool AdditionalDeviceInfoVisible => !ValUEEnv.Edition.IsAPhy();

        private bool _showDeviceDescriptionString;
        public bool ShowDeviceDescriptionString
        {
            get { return _showDeviceDescriptionString; }
            set { SetProperty(ref _showDeviceDescriptionString, value); }
        }

        private bool _showProductType;
        public bool ShowProductType
        {
            get { return _showProductType; }
            set { SetProperty(ref _showProductType, value); }
        }

        private bool _showUserDeviceDescriptionString;
        public bool ShowUserDeviceDescriptionString
        {
            get { return _showUserDeviceDescriptionString; }
            set { SetProperty(ref _showUserDeviceDescriptionString, value); }
        }

        private bool _showUserDeviceDescriptionStringAsDeviceName;
        public bool ShowUserDeviceDescriptionStringAsDeviceName
        {
            get { return _showUserDeviceDescriptionStringAsDeviceName; }
            set { SetProperty(ref _showUserDeviceDescriptionStringAsDeviceName, value); }
        }

        #endregion
        /// <summary>
        /// The name passed to the base class is the page title listed by the options dialog.
        /// </summary>
        public OptionsGeneralViewModel() : base("General") { }

        /// <summary>
        /// Calls the visitor overload for this concrete type, so one visitor can load, reset or
        /// apply every page in turn.
        /// </summary>
        public override void Accept(ViewModelVisitor visitor) { visitor.Visit(this); }
    }
}
