/*
 * Copies the values entered on each options page into the static ValUESettings store. Each Visit
 * overload handles one options view model type and assigns its fields one by one. Text fields that
 * hold comma-separated lists or mapping definitions are parsed into arrays or EnumDefinition
 * values on the way, and those parses throw on malformed text, so the view model's validators need
 * to pass before a Visit runs. OptionsDefaultSettings does the reverse, filling the same view
 * models with default values in the text formats parsed here.
 */
using System;
using System.Linq;
using ValUE.Common.Settings;

namespace ValUE.ViewModels.Options
{
    public class OptionsApplySettings : ViewModelVisitor
    {
        public override void Visit(OptionsGeneralViewModel vm)
        {
            ValUESettings.AutoDiscoveryMode = vm.CurrentAutoDiscoveryMode;
            // The view model value is multiplied by 1000 before it is stored, so the default of 10
            // is stored as 10000.
            ValUESettings.DiscoveryInterval = vm.DiscoveryInterval * 1000;
            // Empty entries from doubled or trailing commas are dropped. Entries are not trimmed,
            // but uint.Parse with its default style accepts surrounding spaces, so "1, 3" gives
            // {1, 3]. A non-numeric entry makes uint.Parse throw.
            ValUESettings.ExcludedComPorts = vm.ExcludedComPorts.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => uint.Parse(x)).ToArray();
            ValUESettings.I2cDiscoveryMode = vm.I2cDiscoveryMode;
            // Each trimmed entry is read as base 16, and Convert.ToByte also accepts a "0x"
            // prefix, so "0x50, 51" gives bytes 0x50 and 0x51. An entry above 0xFF overflows and
            // throws.
            ValUESettings.I2cAddresses = vm.I2cAddresses.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x.Trim(), 16)).ToArray();
            ValUESettings.EthernetDiscoveryEnabled = vm.EthernetDiscoveryEnabled;
            ValUESettings.APhyAppDiscoveryEnabled = vm.APhyAppDiscoveryEnabled;
            ValUESettings.APhyAcmpBusSource = vm.APhyAcmpBusSource;
            // Unlike the I2C address list, bus numbers are read as decimal bytes, so "0,2" gives
            // {0, 2} and an entry of 256 throws.
            ValUESettings.APhyAcmpCustomBuses = vm.APhyAcmpCustomBuses.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).
                Select(x => Convert.ToByte(x.Trim())).ToArray();
            ValUESettings.APhyAcmpAddressSource = vm.APhyAcmpAddressSource;
            ValUESettings.APhyAcmpCustomAddresses = APhyAcmpCustomAddressesSetting.ParseAddresses(vm.APhyAcmpCustomAddresses);
            ValUESettings.ShowEmptyPorts = vm.ShowEmptyPorts;
            ValUESettings.EraseSelected = vm.EraseSelected;
            ValUESettings.BurnSelected = vm.BurnSelected;
            ValUESettings.VerifySelected = vm.VerifySelected;
            ValUESettings.SoundsEnabled = vm.SoundsEnabled;
            ValUESettings.DefaultFamily = vm.DefaultFamily;
            ValUESettings.ShowDeviceDescriptionString = vm.ShowDeviceDescriptionString;
            ValUESettings.ShowProductType = vm.ShowProductType;
            ValUESettings.ShowUserDeviceDescriptionString = vm.ShowUserDeviceDescriptionString;
            ValUESettings.ShowUserDeviceDescriptionStringAsDeviceName = vm.ShowUserDeviceDescriptionStringAsDeviceName;
        }

        public override void Visit(OptionsCommunicationViewModel vm)
        {
            ValUESettings.DeviceResponseTimeout = vm.DeviceResponseTimeout;
            ValUESettings.APhyAppResponseTimeout = vm.APhyAppResponseTimeout;
            ValUESettings.APhyAppSocketPollTimeout = vm.APhyAppSocketPollTimeout;
            ValUESettings.RetryCount = vm.RetryCount;
            ValUESettings.RetryDelay = vm.RetryDelay;
            ValUESettings.SpiderEraseTimeout = vm.SpiderEraseTimeout;
            ValUESettings.CableDiagnosticsDelay = vm.CableDiagnosticsDelay;
            ValUESettings.SharingDuration = vm.SharingDuration;
            ValUESettings.UartBaudRateStandardList = vm.UartBaudRateStandardList;
        }

        public override void Visit(OptionsLoggingViewModel vm)
        {
            ValUESettings.DiscoveryLogging = vm.DiscoveryLogging;
            ValUESettings.LogFilesDirectory = vm.LogFilesDirectory;
            ValUESettings.VcpLogFormat = vm.VcpLogFormat;
            ValUESettings.AyalonHifLogging = vm.AyalonHifLogging;
            ValUESettings.APhyAppLogFormat = vm.APhyAppLogFormat;
            ValUESettings.APhySdkFunctionsLogging = vm.APhySdkFunctionsLogging;
            ValUESettings.MaxUserLogMessages = vm.MaxUserLogMessages;
            ValUESettings.MaxUserLogMessageLength = vm.MaxUserLogMessageLength;
            // The view model's LogFilesNumber feeds the setting named BackupLogFilesNumber.
            ValUESettings.BackupLogFilesNumber = vm.LogFilesNumber;
        }

        public override void Visit(OptionsDataManagementViewModel vm)
        {
            ValUESettings.FiberRefreshRate = vm.FiberRefreshRate;
            ValUESettings.FiberAutoRefreshEnabled = vm.FiberAutoRefreshEnabled;
            ValUESettings.IndicationsRefreshRate = vm.IndicationsRefreshRate;
            ValUESettings.IndicationsAutoRefreshEnabled = vm.IndicationsAutoRefreshEnabled;
            ValUESettings.InterfacesRefreshRate = vm.InterfacesRefreshRate;
            ValUESettings.InterfacesAutoRefreshEnabled = vm.InterfacesAutoRefreshEnabled;
            ValUESettings.HdcpRefreshRate = vm.HdcpRefreshRate;
            ValUESettings.HdcpAutoRefreshEnabled = vm.HdcpAutoRefreshEnabled;
        }

        public override void Visit(OptionsUptFileNumberMappingsViewModel vm)
        {
            // Each mapping text is parsed back into an EnumDefinition. The defaults are written in
            // the ToString form of the default mappings, so they parse back here.
            ValUESettings.UptFileNumberSetupMappings = Privito.Common.EnumDefinition.Parse(vm.SetupMappings);
            ValUESettings.UptFileNumberBoardMappings = Privito.Common.EnumDefinition.Parse(vm.BoardMappings);
            ValUESettings.UptFileNumberDeviceMappings = Privito.Common.EnumDefinition.Parse(vm.DeviceMappings);
        }

        public override void Visit(OptionsAdvancedViewModel vm)
        {
            ValUESettings.XmlAdditionalDirectory = vm.XmlAdditionalDirectory;
            // GetValueOrDefault turns an empty (null) field into the type's default value, which
            // is 0 for these numeric timeouts.
            ValUESettings.DevicePollingTimeout = vm.DevicePollingTimeout.GetValueOrDefault();
            ValUESettings.ServerResponseTimeout = vm.ServerResponseTimeout.GetValueOrDefault();
            ValUESettings.ServerCustomPath = vm.ServerCustomPath;
            ValUESettings.ShareServiceAddress = vm.ShareServiceAddress;
            ValUESettings.ShareResponseTimeout = vm.ShareResponseTimeout;
            ValUESettings.ShareFollowerPollingDelay = vm.ShareFollowerPollingDelay;
            ValUESettings.LoggerLocalPath = vm.LoggerLocalPath;
            ValUESettings.I2cBitRate = vm.I2cBitRate;
        }
    }
}
