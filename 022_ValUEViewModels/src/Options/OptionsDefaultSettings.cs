/*
 * Fills each options view model with factory default values, one Visit overload per options page.
 * It writes the same fields that OptionsApplySettings later copies into ValUESettings. List and
 * mapping fields are written as text in the formats that OptionsApplySettings parses back, so
 * applying the defaults right after loading them round-trips.
 */
using System.Linq;
using ValUE.Common.Settings;

namespace ValUE.ViewModels.Options
{
    public class OptionsDefaultSettings : ViewModelVisitor
    {
        public override void Visit(OptionsGeneralViewModel vm)
        {
            vm.CurrentAutoDiscoveryMode = AutoDiscoveryMode.Enabled;
            // This value is in the view model's unit. Apply multiplies it by 1000, so 10 is stored
            // as 10000.
            vm.DiscoveryInterval = 10;
            vm.ExcludedComPorts = string.Join(",", ExcludedComPortsSetting.DefaultList);
            vm.I2cDiscoveryMode = I2cDiscoveryMode.Enabled;
            // Each default address is written as two uppercase hex digits with a "0x" prefix, for
            // example 5 becomes "0x05". Base-16 Convert.ToByte in the apply step and in
            // I2cAddressesListValidatorAttribute accepts this form.
            vm.I2cAddresses = string.Join(",", I2cAddressesSetting.DefaultAddresses.Select(x => string.Format("0x{0:X2}", x)).ToArray());
            vm.EthernetDiscoveryEnabled = false;
            vm.APhyAppDiscoveryEnabled = true;
            vm.APhyHostAddress = APhyHostAddressSetting.DefaultAddress;
            vm.APhyAcmpBusSource = APhyAcmpBusSource.Common;
            // Buses are joined as plain decimal numbers, the form the apply step reads with
            // decimal Convert.ToByte.
            vm.APhyAcmpCustomBuses = string.Join(",", APhyAcmpCustomBusesSetting.DefaultBuses);
            vm.APhyAcmpAddressSource = APhyAcmpAddressSourceSetting.DefaultSource;
            // FormatAddresses produces the text that ParseAddresses reads back when the settings
            // are applied.
            vm.APhyAcmpCustomAddresses = APhyAcmpCustomAddressesSetting.FormatAddresses(APhyAcmpCustomAddressesSetting.DefaultAddresses);
            vm.ShowEmptyPorts = false;
            vm.EraseSelected = true;
            vm.BurnSelected = true;
            vm.VerifySelected = true;
            vm.SoundsEnabled = true;
            vm.DefaultFamily = Privito.Abstractions.ChipFamily.DEV;
            vm.ShowDeviceDescriptionString = false;
            vm.ShowProductType = false;
            vm.ShowUserDeviceDescriptionString = false;
            vm.ShowUserDeviceDescriptionStringAsDeviceName = false;
        }

        public override void Visit(OptionsCommunicationViewModel vm)
        {
            vm.DeviceResponseTimeout = 500;
            vm.APhyAppResponseTimeout = 10000;
            vm.APhyAppSocketPollTimeout = 1;
            vm.RetryCount = 2;
            vm.RetryDelay = 100;
            vm.SpiderEraseTimeout = 3000;
            vm.CableDiagnosticsDelay = 600;
            vm.SharingDuration = 1440;
            vm.UartBaudRateStandardList = UartBaudRateStandardListSetting.DefaultRates;
        }

        public override void Visit(OptionsLoggingViewModel vm)
        {
            vm.DiscoveryLogging = false;
            vm.LogFilesDirectory = LogFilesDirectorySetting.DefaultDirectory;
            vm.VcpLogFormat = VcpLogFormat.Hex;
            vm.AyalonHifLogging = false;
            vm.APhyAppLogFormat = APhyAppLogFormat.Hex;
            vm.APhySdkFunctionsLogging = false;
            vm.MaxUserLogMessages = 10000;
            vm.MaxUserLogMessageLength = 500;
            vm.LogFilesNumber = 5;
        }

        public override void Visit(OptionsDataManagementViewModel vm)
        {
            vm.FiberRefreshRate = 2;
            vm.FiberAutoRefreshEnabled = true;
            vm.IndicationsRefreshRate = 2;
            vm.IndicationsAutoRefreshEnabled = true;
            vm.InterfacesRefreshRate = 2;
            vm.InterfacesAutoRefreshEnabled = true;
            vm.HdcpRefreshRate = 2;
            vm.HdcpAutoRefreshEnabled = false;
        }

        public override void Visit(OptionsUptFileNumberMappingsViewModel vm)
        {
            // The default mappings are stored as their ToString text, which EnumDefinition.Parse
            // turns back into definitions on apply.
            vm.SetupMappings = UptFileNumberSetupMappingsSetting.DefaultMappings.ToString();
            vm.BoardMappings = UptFileNumberBoardMappingsSetting.DefaultMappings.ToString();
            vm.DeviceMappings = UptFileNumberDeviceMappingsSetting.DefaultMappings.ToString();
        }

        public override void Visit(OptionsAdvancedViewModel vm)
        {
            vm.XmlAdditionalDirectory = XmlAdditionalDirectorySetting.DefaultPath;
            vm.DevicePollingTimeout = 5000;
            vm.ServerResponseTimeout = 1000;
            vm.ServerCustomPath = ServerCustomPathSetting.Default;
            vm.ShareServiceAddress = ShareServiceAddressSetting.DefaultAddress;
            vm.ShareResponseTimeout = 3000;
            vm.ShareFollowerPollingDelay = 100;
            vm.LoggerLocalPath = LoggerLocalPathSetting.DefaultPath;
            vm.I2cBitRate = 400;
        }
    }
}
