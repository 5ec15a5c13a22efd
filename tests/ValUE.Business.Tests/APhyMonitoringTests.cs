using System;
using System.Collections.Concurrent;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Regs;
using ValUE.Business.Monitoring;
using ValUE.Common.Settings;

namespace ValUE.Business.Tests
{
    /// <summary>
    /// ValUE's data monitoring of the VA7044 the APhy SDK stand-in plays (found through its app
    /// on the local host); the registers the samples read are written through the app transport.
    /// </summary>
    public class APhyMonitoringTests
    {
        [Fact]
        public void DataMonitorSamplesTheVa7044RxCounters()
        {
            APhySdk.Init();
            var name = APhyAppPortName.Create(null, ValUESettings.APhyHostAddress);
            APhyDataMonitorProvider provider = null;
            Chip chip = null;
            Port port = null;
            // Only the VA7044 app runs; requests to the VA7031 apps discovery tries go unanswered.
            var timeout = CommunicationOptions.APhyAppResponseTimeout;
            CommunicationOptions.APhyAppResponseTimeout = 300;
            try
            {
                // The local APhy host's app. Its device tree (no /proc/device-tree here) from
                // settings: the stand-in's VA7044 at 0x28 and a VA7031 at 0x30 on its A-PHY port 0.
                LocalPortHost.Instance.Enable();
                port = new Port(InterfaceFactory.Instance.GetInterface(name), null, new APhySettingsDeviceTree(0x28, 0x30, null, null, null, null, null, null, null))
                {
                    Container = LocalPortHost.Instance,
                };
                APhyDiscoveryTests.Discover(port);
                chip = port.Network.Chips.Single();
                // Stopping the A-PHY jobs and starting them again leaves the sync running.
                port.StopAPhyJobs();
                port.StartAPhyJobs();
                System.Threading.Thread.Sleep(1000);
                Assert.True(port.APhySync.IsRunning);

                // Port 0's link up (status field bits 8..10) and its RX counters: received, bad CRC, MAC drop.
                provider = new APhyDataMonitorProvider(chip);
                provider.Api.WriteAcmdReg(chip.Address, AcmdRegAddresses.CH0_LINKSTATUS_VA70XX, (uint)Va70xxLinkStatus.Normal << 8);
                provider.Api.WriteAcmdReg(chip.Address, 0x9138, 1000);
                provider.Api.WriteAcmdReg(chip.Address, 0x9140, 10);
                provider.Api.WriteAcmdReg(chip.Address, 0x9148, 5);

                var samples = new BlockingCollection<DataMonitorSample>();
                var monitor = new DataMonitor(chip);
                monitor.SampleReceived += e => samples.Add(e.Sample);
                monitor.StartPolling();
                Assert.True(samples.TryTake(out var first, TimeSpan.FromSeconds(10)));
                provider.Api.WriteAcmdReg(chip.Address, 0x9138, 2000);
                Assert.True(samples.TryTake(out var second, TimeSpan.FromSeconds(10)));
                monitor.StopPolling();

                Assert.Equal(Va70xxLinkStatus.Normal, first.Va70xxLinkStatuses[0]);
                Assert.Null(first.Va70xxLinkStatuses[1]);
                Assert.Equal(1000UL, first.AccumTotalDeliveredCnt[0]);
                Assert.Equal(985UL, first.NrmlAccumGoodDlvrdCnt[0]);
                Assert.Equal(2000UL, second.AccumTotalDeliveredCnt[0]);
                Assert.Equal(1985UL, second.NrmlAccumGoodDlvrdCnt[0]);
            }
            finally
            {
                if (chip != null)
                    foreach (var address in new[] { AcmdRegAddresses.CH0_LINKSTATUS_VA70XX, (ushort)0x9138, (ushort)0x9140, (ushort)0x9148 })
                        provider?.Api.WriteAcmdReg(chip.Address, address, 0);
                port?.Free();
                CommunicationOptions.APhyAppResponseTimeout = timeout;
            }
        }
    }
}
