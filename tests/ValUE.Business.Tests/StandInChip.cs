using System;
using System.IO;
using System.Linq;
using Privito.Common.PubSubEvents;
using Privito.Communication;
using Privito.Discovering;
using Privito.Programming.Tests;
using ValUE.Common.Settings;

namespace ValUE.Business.Tests
{
    /// <summary>
    /// The stand-in chip (stubs/ChipSim) linked as /dev/ttyUSB&lt;n&gt;, where LocalPortHost's UART
    /// listing finds it.
    /// </summary>
    public sealed class StandInChip : IDisposable
    {
        private readonly ChipSimProcess _sim = new ChipSimProcess();
        private readonly string _link;

        public StandInChip()
        {
            var number = Enumerable.Range(100, 40).First(i => new FileInfo($"/dev/ttyUSB{i}") is var f && !f.Exists && f.LinkTarget == null);
            _link = $"/dev/ttyUSB{number}";
            File.CreateSymbolicLink(_link, "/dev/" + _sim.PortName);
            PortName = $"ttyUSB{number}";
            ValUESettings.I2cDiscoveryMode = I2cDiscoveryMode.Disabled;
            ValUESettings.EthernetDiscoveryEnabled = false;
            // ValUE's events (e.g. programming completed) need a bus, as a ValUE program sets one.
            EventAggregator.Configure(new DefaultEventAggregator());
        }

        public string PortName { get; }

        public Port Port => LocalPortHost.Instance.Ports.SingleOrDefault(x => x.Name == PortName);

        /// <summary>
        /// Discovers the local ports, then this port's network down to its chips, as the discovery
        /// cycle does.
        /// </summary>
        public Chip Discover()
        {
            LocalPortHost.Instance.Enable();
            LocalPortHost.Instance.Discover();
            DiscoverTree(Port ?? throw new InvalidOperationException($"{PortName} was not listed."));
            return Port.Network.Chips.Single();
        }

        private static void DiscoverTree(IDiscoverable item)
        {
            item.Discover();
            foreach (var child in item.Children)
                DiscoverTree(child);
        }

        public void Dispose()
        {
            try
            {
                Port?.Free();
                TransportHub.Clear();
                InterfaceFactory.Instance.CloseInterface(PortName);
            }
            finally
            {
                File.Delete(_link);
                _sim.Dispose();
            }
        }
    }
}
