/*
 * Defines three options pages (advanced, communication and data management) and the selectable
 * rate item used by the communication page. Each page keeps its values in private fields and
 * writes them through SetProperty. Most properties carry validator attributes that set allowed
 * ranges or path rules. Pages are filled by double dispatch: a caller passes a ViewModelVisitor to
 * Accept, which calls the Visit overload for the page's own type, as the settings loader does. The
 * baud rate list is held as item objects whose selection flags encode an array of rates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.ViewModels;
using ValUE.Common;
using ValUE.Common.Settings;
using ValUE.ViewModels.Validators;

namespace ValUE.ViewModels.Options
{
    /// <summary>
    /// Page titled "Admin mode". Two of its timeouts are nullable ints, unlike the plain ints used
    /// for the other timeouts.
    /// </summary>
    public class OptionsAdvancedViewModel : OptionsViewModelBase
    {
        private string _xmlAdditionalDirectory;
        private int? _devicePollingTimeout;
        private int? _serverResponseTimeout;
        private string _serverCustomPath;
        private string _shareServiceAddress;
        private int _shareResponseTimeout;
        private int _shareFollowerPollingDelay;
        private string _loggerLocalPath;
        /// <summary>
        /// Holds 400 from construction until a visitor or the user sets another rate.
        /// </summary>
        private int _i2CBitRate = 400;

        public OptionsAdvancedViewModel()
            : base("Admin mode")
        {
        }

        [DirectoryPathValidator(AllowEmpty = true)]
        public string XmlAdditionalDirectory
        {
            get => _xmlAdditionalDirectory;
            set => SetProperty(ref _xmlAdditionalDirectory, value);
        }

        /// <summary>
        /// Accepted range has bounds of 100 and UInt16.MaxValue (65535); the same pair guards the
        /// other response timeouts in this file.
        /// </summary>
        [UIntValidator(100, UInt16.MaxValue)]
        public int? DevicePollingTimeout
        {
            get => _devicePollingTimeout;
            set => SetProperty(ref _devicePollingTimeout, value);
        }

        [UIntValidator(100, UInt16.MaxValue)]
        public int? ServerResponseTimeout
        {
            get => _serverResponseTimeout;
            set => SetProperty(ref _serverResponseTimeout, value);
        }

        [FilePathValidator(AllowEmpty = true)]
        public string ServerCustomPath
        {
            get => _serverCustomPath;
            set => SetProperty(ref _serverCustomPath, value);
        }

        [ShareServiceAddressValidator]
        public string ShareServiceAddress
        {
            get => _shareServiceAddress;
            set => SetProperty(ref _shareServiceAddress, value);
        }

        [UIntValidator(100, UInt16.MaxValue)]
        public int ShareResponseTimeout
        {
            get => _shareResponseTimeout;
            set => SetProperty(ref _shareResponseTimeout, value);
        }

        /// <summary>
        /// The lower bound of 0 lets the polling delay be switched down to zero, unlike the
        /// response timeouts, which start at 100.
        /// </summary>
        [UIntValidator(0, UInt16.MaxValue)]
        public int ShareFollowerPollingDelay
        {
            get => _shareFollowerPollingDelay;
            set => SetProperty(ref _shareFollowerPollingDelay, value);
        }

        [FilePathValidator(AllowEmpty = true)]
        public string LoggerLocalPath
        {
            get => _loggerLocalPath;
            set => SetProperty(ref _loggerLocalPath, value);
        }

        /// <summary>
        /// Builds a new list copied from StandardRates on every read, so changing the returned list
        /// never alters the standard set.
        /// </summary>
        public List<int> I2cBitRates => new List<int>(I2cBitRateSetting.StandardRates);

        /// <summary>
        /// No validator is attached, and the setter does not check the value against I2cBitRates.
        /// </summary>
        public int I2cBitRate
        {
            get => _i2CBitRate;
            set => SetProperty(ref _i2CBitRate, value);
        }

        /// <summary>
        /// Passing this picks the OptionsAdvancedViewModel overload at compile time, which is how
        /// the visitor knows which page it is filling.
        /// </summary>
        public override void Accept(ViewModelVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// One entry in a multi-select rate list. Rate is fixed at construction, and only IsSelected
    /// changes afterwards.
    /// </summary>
    public class RateViewModel : ViewModelBaseExtended
    {
        public int Rate { get; }

        public RateViewModel(int rate)
        {
            Rate = rate;
        }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Display text is just the rate in decimal, for example 115200 shows as "115200".
        /// </summary>
        public string Name => Rate.ToString();
    }

    public class OptionsCommunicationViewModel : OptionsViewModelBase
    {
        private int _deviceResponseTimeout;
        private int _aphyAppResponseTimeout;
        private int _aphyAppSocketPollTimeout;
        private int _communicationRetryDelay;
        private int _communicationRetryCount;
        private int _spiderEraseTimeout;
        private int _cableDiagnosticsDelay;
        private int _sharingDuration;


        public OptionsCommunicationViewModel()
            : base("Communication")
        {
            // Creates one unselected item per standard rate. The list property is get-only, so the
            // set of items stays fixed for the page's lifetime and only their flags change.
            UartBaudRateItems = UartBaudRateStandardListSetting.StandardRates.Select(x => new RateViewModel(x)).ToList();
        }

        [UIntValidator(100, UInt16.MaxValue)]
        public int DeviceResponseTimeout
        {
            get => _deviceResponseTimeout;
            set => SetProperty(ref _deviceResponseTimeout, value);
        }

        [UIntValidator(100, UInt16.MaxValue)]
        public int APhyAppResponseTimeout
        {
            get => _aphyAppResponseTimeout;
            set => SetProperty(ref _aphyAppResponseTimeout, value);
        }

        /// <summary>
        /// Much narrower range than the other timeouts: 1 to 100.
        /// </summary>
        [UIntValidator(1, 100)]
        public int APhyAppSocketPollTimeout
        {
            get => _aphyAppSocketPollTimeout;
            set => SetProperty(ref _aphyAppSocketPollTimeout, value);
        }

        [UIntValidator(0, UInt16.MaxValue)]
        public int RetryDelay
        {
            get => _communicationRetryDelay;
            set => SetProperty(ref _communicationRetryDelay, value);
        }

        [UIntValidator(0, UInt16.MaxValue)]
        public int  RetryCount
        {
            get => _communicationRetryCount;
            set => SetProperty(ref _communicationRetryCount, value);
        }

        /// <summary>
        /// Computed from the edition on every read, with no change notification of its own.
        /// </summary>
        public bool SpiderEraseTimeoutVisible => ValUE.Common.ValUEEnv.Edition.IsDefaultOrRnD();

        [UIntValidator(0, UInt16.MaxValue)]
        public int SpiderEraseTimeout
        {
            get => _spiderEraseTimeout;
            set => SetProperty(ref _spiderEraseTimeout, value);
        }

        /// <summary>
        /// Only delays from 125 to 2000 pass validation.
        /// </summary>
        [UIntValidator(125, 2000)]
        public int CableDiagnosticsDelay
        {
            get => _cableDiagnosticsDelay;
            set => SetProperty(ref _cableDiagnosticsDelay, value);
        }

        /// <summary>
        /// Lower bound of 1 rules out a zero sharing duration.
        /// </summary>
        [UIntValidator(1, UInt16.MaxValue)]
        public int SharingDuration
        {
            get => _sharingDuration;
            set => SetProperty(ref _sharingDuration, value);
        }

        public List<RateViewModel> UartBaudRateItems { get; }

        /// <summary>
        /// Reading returns the selected rates in standard-list order. Writing marks an item
        /// selected exactly when its rate appears in the array. Rates outside the standard list are
        /// dropped, and duplicates have no extra effect. With standard rates [9600, 115200],
        /// setting [115200, 57600] selects only 115200, and a later read returns [115200]. A null
        /// array throws as soon as there is an item to test.
        /// </summary>
        public int[] UartBaudRateStandardList
        {
            get => UartBaudRateItems.Where(x => x.IsSelected).Select(x => x.Rate).ToArray();
            set
            {
                foreach (var item in UartBaudRateItems)
                {
                    item.IsSelected = value.Contains(item.Rate);
                }
            }
        }
  
        public override void Accept(ViewModelVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    public class OptionsDataManagementViewModel : OptionsViewModelBase
    {
        private uint _fiberRefreshRate;
        private bool _fiberAutoRefreshEnabled;
        private uint _indicationsRefreshRate;
        private bool _indicationsAutoRefershEnabled;
        private uint _interfacesRefreshRate;
        private bool _interfacesAutoRefreshEnabled;
        private uint _hdcpRefreshRate;
        private bool _hdcpAutoRefreshEnabled;

        public OptionsDataManagementViewModel() 
            : base("Data Managеment")
        {
        }
        /// <summary>
        /// All four refresh rates share the range 1 to 10; each has its own auto-refresh flag
        /// alongside it.
        /// </summary>
        [UIntValidator(1, 10)]
        public uint FiberRefreshRate
        {
            get => _fiberRefreshRate;
            set => SetProperty(ref _fiberRefreshRate, value);
        }

        public bool FiberAutoRefreshEnabled
        {
            get => _fiberAutoRefreshEnabled;
            set => SetProperty(ref _fiberAutoRefreshEnabled, value);
        }

        [UIntValidator(1, 10)]
        public uint IndicationsRefreshRate
        {
            get => _indicationsRefreshRate;
            set => SetProperty(ref _indicationsRefreshRate, value);
        }

        public bool IndicationsAutoRefreshEnabled
        {
            get => _indicationsAutoRefershEnabled;
            set => SetProperty(ref _indicationsAutoRefershEnabled, value);
        }

        [UIntValidator(1, 10)]
        public uint InterfacesRefreshRate
        {
            get => _interfacesRefreshRate;
            set => SetProperty(ref _interfacesRefreshRate, value);
        }

        public bool InterfacesAutoRefreshEnabled
        {
            get => _interfacesAutoRefreshEnabled;
            set => SetProperty(ref _interfacesAutoRefreshEnabled, value);
        }

        [UIntValidator(1, 10)]
        public uint HdcpRefreshRate
        {
            get => _hdcpRefreshRate;
            set => SetProperty(ref _hdcpRefreshRate, value);
        }

        public bool HdcpAutoRefreshEnabled
        {
            get => _hdcpAutoRefreshEnabled;
            set => SetProperty(ref _hdcpAutoRefreshEnabled, value);
        }

        /// <summary>
        /// Dispatches to the OptionsDataManagementViewModel overload in the same way as the other
        /// pages.
        /// </summary>
        public override void Accept(ViewModelVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
