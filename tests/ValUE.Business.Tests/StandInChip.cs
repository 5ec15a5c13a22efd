using System;
using System.IO;
using System.Linq;
using System.Threading;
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
    public class StandInChip : IDisposable
    {
        private readonly ChipSimProcess _sim;
        private readonly string _link;

        public StandInChip() : this(new string[0])
        {
        }

        /// <param name="args">ChipSim's options, e.g. --flash image.hex.</param>
        protected StandInChip(params string[] args)
        {
            _sim = new ChipSimProcess(args);
            // A number whose port discovery no longer holds (an earlier chip's port stays listed until
            // the next discovery).
            var number = Enumerable.Range(100, 40).First(i => new FileInfo($"/dev/ttyUSB{i}") is var f && !f.Exists && f.LinkTarget == null && LocalPortHost.Instance.Ports.All(x => x.Name != $"ttyUSB{i}"));
            _link = $"/dev/ttyUSB{number}";
            File.CreateSymbolicLink(_link, "/dev/" + _sim.PortName);
            PortName = $"ttyUSB{number}";
            ValUESettings.I2cDiscoveryMode = I2cDiscoveryMode.Disabled;
            ValUESettings.EthernetDiscoveryEnabled = false;
            // Other test runs' stand-in chips are left alone.
            ValUESettings.ExcludedComPorts = Enumerable.Range(0, 256).Where(x => x != number).Select(x => (uint)x).ToArray();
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

        /// <summary>
        /// The chip on this port once ValUE's discovery cycle (started by ValUE.ViewModels'
        /// Bootstrapper) has found it and read its flash, and it matches.
        /// </summary>
        public Chip Found(Func<Chip, bool> matches = null)
        {
            Chip chip = null;
            Assert.True(SpinWait.SpinUntil(() => (chip = Port?.Network.Chips.SingleOrDefault())?.Flash != null && matches?.Invoke(chip) != false, TimeSpan.FromSeconds(30)), $"No chip found on {PortName}.");
            return chip;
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
