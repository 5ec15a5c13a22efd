using System;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Shared;
using ValUE.Business;
using ValUE.Business.Tests;
using ValUE.Common.Settings;
using ValUE.ViewModels.Monitoring;
using EventAggregator = Privito.Common.PubSubEvents.EventAggregator;

namespace ValUE.ViewModels.Tests
{
    /// <summary>
    /// The chip page's view models over ValUE.Business and the stand-in chip.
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
            var completed = new ManualResetEventSlim();
            EventAggregator.Subscribe<ChipProgrammingCompletedEvent>(x => x.Chip == chip, x => { System.Console.Error.WriteLine($"DIAG {x.Success} {x.Error}"); completed.Set(); });

            ((Tools.Mvvm.IDropable)programmer).Add(new[] { Vs6320Images.FourBankHex() });
            Assert.True(SpinWait.SpinUntil(() => programmer.Images.Count == 1 && programmer.CanAddImages, TimeSpan.FromSeconds(30)));
            Assert.True(programmer.CanExecuteProgramming);
            programmer.ExecuteProgrammingCommand.Execute(null);

            Assert.True(completed.Wait(TimeSpan.FromMinutes(2)));
            Assert.Equal(OperationProgressStates.Success, programmer.TotalProgressState);
            Assert.Equal(100, programmer.TotalProgress);
            Assert.Equal(Vs6320Images.Version, _standIn.Discover().FirmwareVersion);
        }

        [Fact]
        public void MonitoringStartsAndStopsASession()
        {
            ValUESettings.LogFilesDirectory = Directory.CreateTempSubdirectory().FullName;
            var chip = _standIn.Discover();
            var monitoring = new MonitoringViewModel(chip);
            var finished = new ManualResetEventSlim();
            EventAggregator.Subscribe<TaskFinishedEvent>(x => x.Task == chip.DataMonitor, x => finished.Set());

            monitoring.StartDataMonitoringCommand.Execute(null);
            Assert.True(chip.DataMonitor.IsRunning);
            Assert.False(monitoring.CanStartDataMonitoring);
            Assert.True(SpinWait.SpinUntil(() => monitoring.DataMonitoringLogBytesCaptured > 0, TimeSpan.FromSeconds(30)));

            monitoring.StopDataMonitoringCommand.Execute(null);
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(monitoring.CanStartDataMonitoring);
            Assert.NotEmpty(File.ReadAllText(Directory.GetFiles(ValUESettings.MonitoringLogDirectory).Single()));
        }
    }
}
