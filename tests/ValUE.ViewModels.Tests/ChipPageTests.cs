using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Tests.Shared;
using ValUE.Business;
using ValUE.Business.CustomMonitoring;
using ValUE.Business.Tests;
using ValUE.Common.Resources;
using ValUE.Common.Settings;
using ValUE.ViewModels.CustomMonitoring;
using ValUE.ViewModels.Monitoring;

namespace ValUE.ViewModels.Tests
{
    /// <summary>
    /// The device tree and the chip page's view models over the stand-in chip (a VS6320), as the
    /// discovery of ValUE's start finds it.
    /// </summary>
    public class ChipPageTests : IClassFixture<StandInChip>
    {
        private readonly StandInChip _standIn;

        public ChipPageTests(StandInChip standIn) => _standIn = standIn;

        [Fact]
        public void ProgrammerBurnsADroppedImage()
        {
            var chip = _standIn.Found();
            var programmer = new ProgrammerViewModel(chip);

            ((Tools.Mvvm.IDropable)programmer).Add(new[] { Vs6320Images.FourBankHex() });
            Assert.True(SpinWait.SpinUntil(() => programmer.Images.Count == 1 && programmer.CanAddImages, TimeSpan.FromSeconds(30)));
            // The default steps (erase, burn, verify) apply to the dropped image; the user adds a
            // reset so the chip runs the new firmware afterwards.
            Assert.True(programmer.EraseSelected && programmer.BurnSelected && programmer.VerifySelected);
            programmer.ResetSelected = true;
            Assert.True(programmer.CanExecuteProgramming);
            programmer.ExecuteProgrammingCommand.Execute(null);

            // The page shows the end of the run when the programmer reports it completed.
            Assert.True(SpinWait.SpinUntil(() => programmer.TotalProgressState != OperationProgressStates.Default, TimeSpan.FromMinutes(2)));
            Assert.Equal(OperationProgressStates.Success, programmer.TotalProgressState);
            Assert.Equal(100, programmer.TotalProgress);
            // The next discovery cycle reads the new firmware.
            _standIn.Found(x => x.FirmwareVersion == Vs6320Images.Version);
        }

        [Fact]
        public void ProgrammerBurnsWithoutEraseWhenTheWarningIsAnsweredYes()
        {
            var programmer = new ProgrammerViewModel(_standIn.Found());
            ((Tools.Mvvm.IDropable)programmer).Add(new[] { Vs6320Images.FourBankHex() });
            Assert.True(SpinWait.SpinUntil(() => programmer.Images.Count == 1 && programmer.CanAddImages, TimeSpan.FromSeconds(30)));
            programmer.EraseSelected = false;
            programmer.VerifySelected = false;

            // The dialog seam answers Yes to the warning about burning without erase.
            programmer.ExecuteProgrammingCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => programmer.TotalProgressState != OperationProgressStates.Default, TimeSpan.FromMinutes(2)));
            Assert.Equal(OperationProgressStates.Success, programmer.TotalProgressState);
        }

        [Fact]
        public void TreeShowsThePortAndChipTheStartDiscovers()
        {
            var chip = _standIn.Found();

            var tree = new TreeViewModel();

            var port = tree.FindNodeByEntity(_standIn.Port);
            Assert.Equal(_standIn.PortName, port.Name);
            Assert.Same(chip, port.Children.SelectMany(x => x.Children).OfType<ChipNodeViewModel>().Single().Chip);

            // A notification added without a message shows its type's text as the node's status.
            port.Notifications.Add(new TreeNodeNotification(TreeNodeNotificationSeverity.Error, TreeNodeNotificationType.APhyLoadDeviceTreeError, null, null));
            Assert.Equal("Failed to load device tree", port.Status);
        }

        [Fact]
        public void VpgListOpensForTheVa7044CsiPorts()
        {
            var (mode, source) = (ValUESettings.I2cDiscoveryMode, ValUESettings.APhyAcmpAddressSource);
            // As the start does where the SDK runs (Windows, Linux ARM); its discovery then finds the
            // stand-in SDK's VA7044 (0x28 from the settings) on the ACMP bus.
            APhySdk.Init();
            ValUESettings.I2cDiscoveryMode = I2cDiscoveryMode.Acmp;
            ValUESettings.APhyAcmpBusSource = APhyAcmpBusSource.Auto;
            ValUESettings.APhyAcmpAddressSource = APhyAcmpAddressSource.Custom;
            try
            {
                Chip chip = null;
                Assert.True(SpinWait.SpinUntil(() => (chip = Host.Instance.Chips.FirstOrDefault(x => x.Family == ChipFamily.Va7044)) != null, TimeSpan.FromSeconds(30)));

                var vpg = new VPGListViewModel(chip);

                // Two sinks and one source, each with the 16 virtual channels of its routes.
                Assert.Equal(3, vpg.VpgItems.Count());
                Assert.All(vpg.VpgItems, x => Assert.Equal(16, x.VirtualChannels.Count));
            }
            finally
            {
                (ValUESettings.I2cDiscoveryMode, ValUESettings.APhyAcmpAddressSource) = (mode, source);
            }
        }

        [Fact]
        public void MonitoringPageIsBlockedForAChipWithoutDataMonitoring()
        {
            var chip = _standIn.Found();

            var monitoring = new MonitoringViewModel(chip);

            // ValUE's data monitoring covers A-PHY, VA60xx, Ayalon, Dan and VS3K chips only.
            Assert.False(monitoring.IsEnabled);
            Assert.Equal(CommonStrings.DisableGuiMessage_FeatureIsNotSupported, monitoring.BlockedMessage);
            Assert.NotEmpty(monitoring.Charts);
        }
    }

    /// <summary>
    /// The stand-in chip booted from a flashed image: in its ROM (wait state, banks empty) there is
    /// nothing to dump.
    /// </summary>
    public sealed class FlashedStandInChip : StandInChip
    {
        public FlashedStandInChip() : base("--flash", Vs6320Images.FourBankHex())
        {
        }
    }

    public class DumpTests : IClassFixture<FlashedStandInChip>
    {
        private readonly StandInChip _standIn;

        public DumpTests(FlashedStandInChip standIn) => _standIn = standIn;

        [Fact]
        public void DumpsRunWithNoImageOnThePage()
        {
            var programmer = new ProgrammerViewModel(_standIn.Found());

            // Verify needs an image; a dump of a device bank or of the whole flash does not.
            Assert.Empty(programmer.Images);
            Assert.False(programmer.VerifyEnabled);
            Assert.True(programmer.CanExecuteFullDumpCommand);
            programmer.SelectedDeviceImages = new ObservableCollection<DeviceImageViewModel> { programmer.DeviceImages.First(x => !x.IsEmpty) };
            Assert.True(programmer.CanExecuteDumpCommand);
            programmer.ExecuteDumpCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => programmer.TotalProgressState != OperationProgressStates.Default, TimeSpan.FromMinutes(1)));
            Assert.Equal(OperationProgressStates.Success, programmer.TotalProgressState);
            Assert.True(new FileInfo(Directory.GetFiles(TestSetup.ConfigHome, "*.Bank*Image.*").Single()).Length > 0);
        }
    }

    /// <summary>
    /// A loaded custom monitoring log's series, with the settings a config's target gives them.
    /// </summary>
    public class CustomMonitorLogTests
    {
        private static CustomMonitorSeriesViewModel LoadSeries(Action<CustomMonitorSeries> configure, params double[] readings)
        {
            var log = Path.Combine(TestSetup.ConfigHome, "CustomMonitorLog.csv");
            File.WriteAllLines(log, new[] { "Port,u0", "Device,Unit", "Chip,VS6320", "Timestamp,Temp" }
                .Concat(readings.Select((x, i) => $"2024-01-01 00:00:0{i}.000,{x.ToString(CultureInfo.InvariantCulture)}")));
            var series = new CustomMonitorLogLoader().LoadLog(log).SelectMany(x => x.Series).ToList();
            configure(series.Single());
            return new CustomMonitorChartViewModel(null, new CustomMonitorScopeConfig { Name = "Log" }, series).Series.Single();
        }

        [Fact]
        public void ScaleChangeRescalesTheAccumulatedReadings()
        {
            var vm = LoadSeries(x => { x.Scale = 10; x.Target.Accumulate = true; }, 1, 2, 3);
            Assert.Equal(new[] { 10d, 30, 60 }, vm.Points.Select(x => x.Value));

            vm.SelectedScale = "x100";
            Assert.Equal(new[] { 100d, 300, 600 }, vm.Points.Select(x => x.Value));
            vm.SelectedScale = "x1";
            Assert.Equal(new[] { 1d, 3, 6 }, vm.Points.Select(x => x.Value));
        }

        [Fact]
        public void AverageIsTakenOverTheLastReadings()
        {
            var vm = LoadSeries(x => x.Target.Average = 2, 0, 10, 10, 10);
            Assert.Equal(new[] { 0d, 5, 10, 10 }, vm.Points.Select(x => x.Value));
        }
    }
}
