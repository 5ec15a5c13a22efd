using System;
using System.Threading;
using Tests.Shared;
using ValUE.Business.Tests;
using ValUE.Common.Resources;
using ValUE.ViewModels.Monitoring;

namespace ValUE.ViewModels.Tests
{
    /// <summary>
    /// The chip page's view models over ValUE.Business and the stand-in chip (a VS6320).
    /// </summary>
    public class ChipPageTests : IClassFixture<StandInChip>
    {
        private readonly StandInChip _standIn;

        public ChipPageTests(StandInChip standIn) => _standIn = standIn;

        [Fact]
        public void ProgrammerBurnsADroppedImage()
        {
            var chip = _standIn.Discover();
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
            Assert.Equal(Vs6320Images.Version, _standIn.Discover().FirmwareVersion);
        }

        [Fact]
        public void MonitoringPageIsBlockedForAChipWithoutDataMonitoring()
        {
            var chip = _standIn.Discover();

            var monitoring = new MonitoringViewModel(chip);

            // ValUE's data monitoring covers A-PHY, VA60xx, Ayalon, Dan and VS3K chips only.
            Assert.False(monitoring.IsEnabled);
            Assert.Equal(CommonStrings.DisableGuiMessage_FeatureIsNotSupported, monitoring.BlockedMessage);
            Assert.NotEmpty(monitoring.Charts);
        }
    }
}
