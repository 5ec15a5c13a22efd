/*
 * Runs flash jobs against the ChipSim process over a UART path: discovery, full erase, burn,
 * verify and reset; a verify that must fail on one changed byte; and a bank dump read back as HEX.
 * Each test starts a ChipSimProcess and opens a PortConnection on its port. Release runs in
 * finally, so a failed assert does not leave the port or the hub's transports open for later
 * tests. The last test needs no device: an AcmpProgrammingApi subclass counts FIFOs to show that
 * each one is closed after a failed verify or a cancelled burn.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Discovering;
using Privito.Helpers;
using Privito.Images;
using Tests.Shared;
using static Tests.Shared.Vs6320Images;

namespace Privito.Programming.Tests
{
    /// <summary>
    /// Flash jobs through Helpers' PortConnection and ChipConnection (VcpProgrammingApi over VCP/RIF
    /// on a UART), with the stand-in chip at the far end.
    /// </summary>
    public class ProgrammingTests
    {
        /// <summary>
        /// Discovery fills port.Chips. Exactly one local chip must be present, or the assert fails.
        /// </summary>
        static ChipConnection DiscoverLocalChip(PortConnection port)
        {
            port.Discover();
            return Assert.Single(port.Chips, x => x.IsLocal);
        }

        static void Release(ChipSimProcess sim, PortConnection port)
        {
            // Close runs first. If it throws, the finally still clears TransportHub and closes the
            // interface by the ChipSim port name.
            try
            {
                port.Close();
            }
            finally
            {
                TransportHub.Clear();
                InterfaceFactory.Instance.CloseInterface(sim.PortName);
            }
        }

        [Fact]
        public void BurnedImageVerifiesAndRunsAfterReset()
        {
            var hex = FourBankHex();
            using var sim = new ChipSimProcess();
            var port = new PortConnection(sim.PortName);
            try
            {
                var chip = DiscoverLocalChip(port);
                Assert.Equal(ChipFamily.VS6320, chip.Family);
                // The chip does not start with the fixture firmware, so the later version match
                // can only come from the burn.
                Assert.NotEqual(Vs6320Images.Version, chip.Firmware.Version);

                // The order is erase, burn, verify, reset. After the reset, a fresh discovery
                // reads the version the burned image put there.
                chip.EraseFull();
                chip.Burn(hex);
                chip.Verify(hex);
                chip.Reset();

                Assert.Equal(Vs6320Images.Version, DiscoverLocalChip(port).Firmware.Version);
            }
            finally
            {
                Release(sim, port);
            }
        }

        [Fact]
        public void VerifyAgainstChangedByteFails()
        {
            var hex = FourBankHex();
            var storage = ImageIhexStorage.Load(hex);
            var changed = TempFile("changed.hex");
            // A byte of bank 3's firmware header.
            storage.SetData(0x3000 + 0x0C + 4, new byte[] { (byte)(Vs6320Images.Version.Patch + 1) });
            storage.Save(changed);

            // --flash preloads the chip with the unchanged HEX, so no burn is needed before
            // verifying.
            using var sim = new ChipSimProcess("--flash", hex);
            var port = new PortConnection(sim.PortName);
            try
            {
                var chip = DiscoverLocalChip(port);
                // The unchanged file verifies first, so the failure that follows comes only from
                // the changed byte.
                chip.Verify(hex);

                var error = Assert.Throws<Exception>(() => chip.Verify(changed));
                // The message names 0x3000, not the changed byte's address 0x3010.
                Assert.StartsWith("Verify failed at addr 0x00003000", error.Message);
            }
            finally
            {
                Release(sim, port);
            }
        }

        [Fact]
        public void DumpWritesTheBankBackToHex()
        {
            var hex = FourBankHex();
            var dump = TempFile("bank1.hex");
            using var sim = new ChipSimProcess("--flash", hex);
            var port = new PortConnection(sim.PortName);
            try
            {
                var chip = DiscoverLocalChip(port);
                // The chip's own discovery reads its flash banks.
                chip.Discover();
                chip.DumpBank(dump, 1);
            }
            finally
            {
                Release(sim, port);
            }

            var bank = Assert.IsAssignableFrom<FirmwareImage>(Image.Load(dump));
            Assert.Equal(Vs6320Images.Version, bank.Firmware.Version);
            // Bank 1 lies at 0x1000 in the four-bank HEX; the dump starts at 0.
            var dumped = ImageIhexStorage.Load(dump);
            // Each HEX block in 0x1000..0x1FFF is compared with the dump at its address minus
            // 0x1000. A block at 0x1200, for example, is compared with dump offset 0x200.
            Assert.All(ImageIhexStorage.Load(hex).GetBlocks().Where(x => x.Address >= 0x1000 && x.Address < 0x2000),
                x => Assert.Equal(x.Data, dumped.GetData(x.Address - 0x1000, (uint)x.Data.Length)));
        }
    
        /// <summary>
        /// Counts the FIFOs left open; every block reads back as zeros.
        /// </summary>
        class FifoCountingAcmpProgrammingApi : AcmpProgrammingApi
        {
            /// <summary>
            /// Init adds one and Destroy takes one away, so 0 means every FIFO that was opened was
            /// also closed.
            /// </summary>
            public int OpenFifos;

            /// <summary>
            /// The base gets a null AcmpApi; the overridden hooks below never use it.
            /// </summary>
            public FifoCountingAcmpProgrammingApi() : base((Communication.Acmp.AcmpApi)null) { }

            protected override void Init(IChip target) => OpenFifos++;

            protected override void Destroy(IChip target) => OpenFifos--;

            /// <summary>
            /// Blocks of zeros differ from the loaded image, which makes Verify throw.
            /// </summary>
            protected override byte[] ReadBlock(IChip target, byte bank, uint address, ushort length) => new byte[length];

            protected override void WriteBlock(IChip target, byte bank, uint address, byte[] data) { }
        }

        [Fact]
        public void AcmpFifoIsClosedAfterAFailedVerifyOrACancelledBurn()
        {
            var api = new FifoCountingAcmpProgrammingApi();
            var image = Image.Load(FourBankHex());

            Assert.Throws<Exception>(() => api.Verify(new ChipInfo(), image, new Common.Progress(), CancellationToken.None));
            Assert.Equal(0, api.OpenFifos);

            // The token is already cancelled, so Burn throws OperationCanceledException instead of
            // writing.
            Assert.Throws<OperationCanceledException>(() => api.Burn(new ChipInfo(), image, new Common.Progress(), new CancellationToken(true)));
            Assert.Equal(0, api.OpenFifos);
        }
    }
}
