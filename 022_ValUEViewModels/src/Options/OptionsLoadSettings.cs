/*
 * Copies the current application settings into each options page view model, with one Visit
 * overload per page. A page calls Accept with this visitor, and the overload picked by the page's
 * type reads the static settings and assigns them to the page's properties. Most values pass
 * through unchanged. List settings become comma-separated text, and a few values are scaled or
 * renamed so the page holds them in its own form. Nothing is written back to the settings here.
 */
using System.Linq;

namespace ValUE.ViewModels.Options
{
    /// <summary>
    /// Every overload only reads settings and sets view model properties, so visiting a page again
    /// overwrites whatever it currently holds with the stored values.
    /// </summary>
    public class OptionsLoadSettings : ViewModelVisitor
    {
        public override void Visit(OptionsGeneralViewModel vm)
        {
            vm.CurrentAutoDiscoveryMode = Common.Settings.ValUESettings.AutoDiscoveryMode;
            // The stored interval is divided by 1000 before it reaches the page, so a stored 5000
            // shows as 5; the page works in units a thousand times larger than the setting.
            vm.DiscoveryInterval = Common.Settings.ValUESettings.DiscoveryInterval / 1000;
            // Excluded ports are joined with bare commas and no spaces, so two entries A and B
            // become "A,B" in the page's text property.
            vm.ExcludedComPorts = string.Join(",", Common.Settings.ValUESettings.ExcludedComPorts);

            vm.I2cDiscoveryMode = Common.Settings.ValUESettings.I2cDiscoveryMode;
            // Each address is written as 0x followed by at least two uppercase hex digits, so 80
            // becomes "0x50" and 10 becomes "0x0A". The pieces are then comma-joined like the port
            // list.
            vm.I2cAddresses = string.Join(",", Common.Settings.ValUESettings.I2cAddresses.Select(x => $"0x{x:X2}").ToArray());

            vm.EthernetDiscoveryEnabled = Common.Settings.ValUESettings.EthernetDiscoveryEnabled;

            vm.APhyAppDiscoveryEnabled = Common.Settings.ValUESettings.APhyAppDiscoveryEnabled;

            vm.APhyHostAddress = Common.Settings.ValUESettings.APhyHostAddress;

            vm.APhyAcmpBusSource = Common.Settings.ValUESettings.APhyAcmpBusSource;
            // Custom buses get the same plain comma join as the excluded ports.
            vm.APhyAcmpCustomBuses = string.Join(",", Common.Settings.ValUESettings.APhyAcmpCustomBuses);

            vm.APhyAcmpAddressSource = Common.Settings.ValUESettings.APhyAcmpAddressSource;
            // Custom addresses are formatted by FormatAddresses on their setting class instead of
            // a local join, so their text form is whatever that method produces.
            vm.APhyAcmpCustomAddresses = Common.Settings.APhyAcmpCustomAddressesSetting.FormatAddresses(Common.Settings.ValUESettings.APhyAcmpCustomAddresses);

            vm.ShowEmptyPorts = Common.Settings.ValUESettings.ShowEmptyPorts;

            vm.EraseSelected = Common.Settings.ValUESettings.EraseSelected;
            vm.BurnSelected = Common.Settings.ValUESettings.BurnSelected;
            vm.VerifySelected = Common.Settings.ValUESettings.VerifySelected;

            vm.SoundsEnabled = Common.Settings.ValUESettings.SoundsEnabled;

            vm.DefaultFamily = Common.Settings.ValUESettings.DefaultFamily;

            vm.ShowDeviceDescriptionString = Common.Settings.ValUESettings.ShowDeviceDescriptionString;
            vm.ShowProductType = Common.Settings.ValUESettings.ShowProductType;
            vm.ShowUserDeviceDescriptionString = Common.Settings.ValUESettings.ShowUserDeviceDescriptionString;
            vm.ShowUserDeviceDescriptionStringAsDeviceName = Common.Settings.ValUESettings.ShowUserDeviceDescriptionStringAsDeviceName;

        }

        public override void Visit(OptionsCommunicationViewModel vm)
        {
            vm.DeviceResponseTimeout = Common.Settings.ValUESettings.DeviceResponseTimeout;

            vm.APhyAppResponseTimeout = Common.Settings.ValUESettings.APhyAppResponseTimeout;
            vm.APhyAppSocketPollTimeout = Common.Settings.ValUESettings.APhyAppSocketPollTimeout;

            vm.RetryCount = Common.Settings.ValUESettings.RetryCount;
            vm.RetryDelay = Common.Settings.ValUESettings.RetryDelay;
            vm.SpiderEraseTimeout = Common.Settings.ValUESettings.SpiderEraseTimeout;
            vm.CableDiagnosticsDelay = Common.Settings.ValUESettings.CableDiagnosticsDelay;
            vm.SharingDuration = Common.Settings.ValUESettings.SharingDuration;
            // The stored rate array goes through the page's setter, which ticks the matching
            // standard-rate items rather than keeping the array itself.
            vm.UartBaudRateStandardList = Common.Settings.ValUESettings.UartBaudRateStandardList;
        }

        public override void Visit(OptionsLoggingViewModel vm)
        {
            vm.DiscoveryLogging = Common.Settings.ValUESettings.DiscoveryLogging;
            vm.LogFilesDirectory = Common.Settings.ValUESettings.LogFilesDirectory;
            vm.VcpLogFormat = Common.Settings.ValUESettings.VcpLogFormat;
            vm.AyalonHifLogging = Common.Settings.ValUESettings.AyalonHifLogging;
            vm.APhyAppLogFormat = Common.Settings.ValUESettings.APhyAppLogFormat;
            vm.APhySdkFunctionsLogging = Common.Settings.ValUESettings.APhySdkFunctionsLogging;

            vm.MaxUserLogMessages = Common.Settings.ValUESettings.MaxUserLogMessages;
            vm.MaxUserLogMessageLength = Common.Settings.ValUESettings.MaxUserLogMessageLength;

            // The page property LogFilesNumber is filled from BackupLogFilesNumber; the names
            // differ but the value is copied unchanged.
            vm.LogFilesNumber = Common.Settings.ValUESettings.BackupLogFilesNumber;
        }

        public override void Visit(OptionsDataManagementViewModel vm)
        {
            vm.FiberRefreshRate = Common.Settings.ValUESettings.FiberRefreshRate;
            vm.FiberAutoRefreshEnabled = Common.Settings.ValUESettings.FiberAutoRefreshEnabled;

            vm.IndicationsRefreshRate = Common.Settings.ValUESettings.IndicationsRefreshRate;
            vm.IndicationsAutoRefreshEnabled = Common.Settings.ValUESettings.IndicationsAutoRefreshEnabled;

            vm.InterfacesRefreshRate = Common.Settings.ValUESettings.InterfacesRefreshRate;
            vm.InterfacesAutoRefreshEnabled = Common.Settings.ValUESettings.InterfacesAutoRefreshEnabled;

            vm.HdcpRefreshRate = Common.Settings.ValUESettings.HdcpRefreshRate;
            vm.HdcpAutoRefreshEnabled = Common.Settings.ValUESettings.HdcpAutoRefreshEnabled;
        }

        public override void Visit(OptionsUptFileNumberMappingsViewModel vm)
        {
            // Each mapping setting reaches the page as the text its ToString returns, so the page
            // edits strings rather than the mapping objects.
            vm.SetupMappings = Common.Settings.ValUESettings.UptFileNumberSetupMappings.ToString();
            vm.BoardMappings = Common.Settings.ValUESettings.UptFileNumberBoardMappings.ToString();
            vm.DeviceMappings = Common.Settings.ValUESettings.UptFileNumberDeviceMappings.ToString();
        }

        public override void Visit(OptionsAdvancedViewModel vm)
        {
            vm.XmlAdditionalDirectory = Common.Settings.ValUESettings.XmlAdditionalDirectory;
            vm.DevicePollingTimeout = Common.Settings.ValUESettings.DevicePollingTimeout;
            vm.ServerResponseTimeout = Common.Settings.ValUESettings.ServerResponseTimeout;
            vm.ServerCustomPath = Common.Settings.ValUESettings.ServerCustomPath;
            vm.ShareServiceAddress = Common.Settings.ValUESettings.ShareServiceAddress;
            vm.ShareResponseTimeout = Common.Settings.ValUESettings.ShareResponseTimeout;
            vm.ShareFollowerPollingDelay = Common.Settings.ValUESettings.ShareFollowerPollingDelay;
            vm.LoggerLocalPath = Common.Settings.ValUESettings.LoggerLocalPath;

            // This replaces the page's initial bit rate of 400 with the stored one.
            vm.I2cBitRate = Common.Settings.ValUESettings.I2cBitRate;
        }
    }
}
