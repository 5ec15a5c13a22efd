using System.Linq;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Discovering;
using ValUE.Common.Settings;

namespace ValUE.Business.Tests
{
    /// <summary>
    /// ACMP discovery through LocalPortHost against the APhy SDK stand-in (libvalens_aphy beside
    /// this assembly), which has one VA7044 at 0x28 on /dev/i2c-1.
    /// </summary>
    public class APhyDiscoveryTests
    {
        internal static void Discover(IDiscoverable item)
        {
            item.Discover();
            foreach (var child in item.Children)
                Discover(child);
        }

        [Fact]
        public void LocalPortHostFindsTheVa7044OnTheAcmpBus()
        {
            var (mode, source) = (ValUESettings.I2cDiscoveryMode, ValUESettings.APhyAcmpAddressSource);
            // As ValUE's start does where the SDK runs (Windows, Linux ARM).
            APhySdk.Init();
            ValUESettings.I2cDiscoveryMode = I2cDiscoveryMode.Acmp;
            ValUESettings.APhyAcmpBusSource = APhyAcmpBusSource.Auto;
            // The addresses from the settings (0x28 for the VA7044), as there is no /proc/device-tree here.
            ValUESettings.APhyAcmpAddressSource = APhyAcmpAddressSource.Custom;
            try
            {
                LocalPortHost.Instance.Enable();
                LocalPortHost.Instance.Discover();
                var port = LocalPortHost.Instance.Ports.Single(x => x.Name == "I2C-1");
                Discover(port);

                var chip = port.Network.Chips.Single();
                Assert.Equal(ChipFamily.Va7044, chip.Family);
                Assert.Equal(new FirmwareVersion(1, 2, 3), chip.Firmware.Version);
            }
            finally
            {
                (ValUESettings.I2cDiscoveryMode, ValUESettings.APhyAcmpAddressSource) = (mode, source);
                LocalPortHost.Instance.Ports.SingleOrDefault(x => x.Name == "I2C-1")?.Free();
            }
        }
    }
}
