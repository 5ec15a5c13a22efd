/*
 * Runs UpdateRunner end to end against SimulatedAccess and SimulatedHdbt for a loaded package, and
 * checks the device actions in order, the frames sent, the HDBaseT step, the events and the
 * Critical flag. Run wires one such setup: its event callback stores each event and samples
 * Runner.Critical whenever an event asks for a power cycle, and the HDBaseT trace samples Critical
 * while writing. Failure tests set a failure point or a device reply on the simulators before
 * calling Go, then check the message and that Critical was cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BuddyUpdater;

namespace Buddy.Tests
{
    public class UpdateRunnerTests
    {
        sealed class Run
        {
            public readonly FirmwarePackage Package;
            public readonly SimulatedAccess Access;
            public readonly SimulatedHdbt Hdbt = new SimulatedHdbt();
            public readonly List<UpdateEvent> Events = new List<UpdateEvent>();
            public readonly List<bool> CriticalAtPowerCycle = new List<bool>();
            public readonly UpdateRunner Runner;
            /// <summary>
            /// The HDBaseT file is written once per Run; Go hashes its current bytes unless another
            /// hash is passed, which is how a changed file is simulated.
            /// </summary>
            public readonly string Hex = Packages.Write(new byte[] { 0x3A, 0x30, 0x30 }, "hdbt.hex");
            public bool CriticalDuringHdbt;

            public Run(string model)
            {
                Package = Packages.Load(model);
                Access = new SimulatedAccess(Package);
                // The lambda reads Runner only when an event fires, which happens during Go after
                // the field is set; each event that needs a power cycle adds one Critical sample.
                Runner = new UpdateRunner(Access, Hdbt, e => { Events.Add(e); if (e.NeedsPowerCycle) CriticalAtPowerCycle.Add(Runner.Critical); }, _ => { });
                // Each trace call overwrites the flag, so it holds the value from the last trace.
                Hdbt.Trace = _ => CriticalDuringHdbt = Runner.Critical;
            }

            public void Go(string hexHash = null) => Runner.Run(Package, Hex, hexHash ?? Firmware.Hash(File.ReadAllBytes(Hex)));
        }

        /// <summary>
        /// A frame of length n yields n - HeaderLength - 1 bytes: the header and the final byte are
        /// dropped.
        /// </summary>
        static byte[] Payload(byte[] frame) => frame.Skip(Protocol.HeaderLength).Take(frame.Length - Protocol.HeaderLength - 1).ToArray();
        /// <summary>
        /// Reads four bytes starting at offset 2 as an int in the machine's byte order; the test
        /// applies it to begin frames.
        /// </summary>
        static int A(byte[] frame) => BitConverter.ToInt32(frame, 2);

        [Theory]
        [InlineData("TX")]
        [InlineData("RX")]
        public void SimulatedUpdateOfEachModelCompletes(string model)
        {
            var run = new Run(model);
            run.Go();

            Assert.True(run.Runner.Completed);
            Assert.False(run.Runner.Critical);
            Assert.Equal(new[] { "detect", "open", "text:set hdbt update", "wait:300", "open", "text:reset", "text:yes", "wait:120", "open", "text:get version" }, run.Access.Actions);
            // Both images went out whole, in order, behind a begin frame naming the target.
            var components = run.Package.Components;
            // Frames are sorted by their type byte at index 1; the data payloads joined together
            // must equal the main image followed by the sub image.
            Assert.Equal(components[0].Data.Concat(components[1].Data), run.Access.Sent.Where(f => f[1] == Protocol.Data).SelectMany(Payload));
            // The main begin frame carries 0 and the sub one carries 1 OR its flag: TX with flag 2
            // gives 3, RX with flag 0 gives 1.
            Assert.Equal(new[] { 0, 1 | components[1].Flag }, run.Access.Sent.Where(f => f[1] == Protocol.Begin).Select(A));
            Assert.Equal(2, run.Access.Sent.Count(f => f[1] == Protocol.End));
            Assert.Equal(1, run.Hdbt.Updates);
            Assert.Equal(run.Package.Profile.Role, run.Hdbt.LastRole);
            // Writing blocks closing the window; waiting for the power cycle does not.
            Assert.True(run.CriticalDuringHdbt);
            // Exactly one power-cycle event is raised, and Critical is already false at that
            // moment.
            Assert.Equal(new[] { false }, run.CriticalAtPowerCycle);
            Assert.Equal(5, run.Events.Last().Stage);
            // Every event after the first carries the package's model.
            Assert.All(run.Events.Skip(1), e => Assert.Equal(model, e.Model));
        }

        [Theory]
        [InlineData("detect", "Simulated connection failure", 0)]
        [InlineData("transfer", "Simulated transfer failure", 0)]
        [InlineData("switch", "did not switch to HDBaseT update", 0)]
        [InlineData("reconnect", "Simulated reconnection failure", 1)]
        [InlineData("resetprompt", "did not offer the factory reset", 1)]
        [InlineData("reset", "did not confirm the factory reset", 1)]
        public void StopsWithItsMessageAtEachFailurePoint(string failAt, string message, int hdbtUpdates)
        {
            var run = new Run("TX");
            // Failure points before the HDBaseT step expect no HDBaseT update; those after it
            // expect exactly one.
            run.Access.FailAt = failAt;
            var error = Assert.ThrowsAny<Exception>(() => run.Go());
            Assert.Contains(message, error.Message);
            Assert.Equal(hdbtUpdates, run.Hdbt.Updates);
            Assert.False(run.Runner.Completed);
            Assert.False(run.Runner.Critical);
        }

        [Fact]
        public void HdbtFailureStopsBeforeThePowerCycle()
        {
            var run = new Run("RX");
            run.Hdbt.Fail = true;
            var error = Assert.Throws<IOException>(() => run.Go());
            Assert.Equal("Simulated HDBaseT verification failure", error.Message);
            // No wait action means the runner stopped before it waited for any power cycle.
            Assert.DoesNotContain(run.Access.Actions, a => a.StartsWith("wait:"));
            Assert.False(run.Runner.Critical);
        }

        [Fact]
        public void AnotherModelIsNotWritten()
        {
            var run = new Run("TX");
            // The device reports an RX product while the package is for TX, so the run must stop
            // before any frame goes out.
            run.Access.Device = Identity.Parse("{\"name\":\"HDP-EUB40C-RX\"}");
            var error = Assert.Throws<InvalidDataException>(() => run.Go());
            Assert.Contains("connected Buddy is a Buddy USB-C RX", error.Message);
            Assert.Empty(run.Access.Sent);
        }

        [Fact]
        public void ChangedHexIsNotFlashed()
        {
            var run = new Run("HDMI-TX");
            // Sixty-four zeros differ from the file's real digest, so the runner must refuse
            // before flashing.
            var error = Assert.Throws<IOException>(() => run.Go(new string('0', 64)));
            Assert.Contains("HDBaseT file has changed", error.Message);
            Assert.Equal(0, run.Hdbt.Updates);
        }

        [Theory]
        [InlineData("TX FW: V1.2.3\r\nRX FW: V0.00.00\r\nSUB MCU1: V7.92.197.255\r\nSUB MCU2: V4.5.7\r\n", "video processor reports version 4.5.7")]
        [InlineData("RX FW: V1.2.3\r\nSUB MCU2: V4.5.6\r\n", "main controller reports version none")]
        public void WrongRunningVersionFails(string versions, string message)
        {
            var run = new Run("TX");
            run.Access.Versions = versions;
            var error = Assert.Throws<InvalidDataException>(() => run.Go());
            Assert.Contains(message, error.Message);
            Assert.False(run.Runner.Completed);
        }

        [Fact]
        public void ZeroPaddedRunningVersionsMatch()
        {
            var run = new Run("HDMI-RX");
            // Zero-padded parts count as equal: V1.02.03 matches 1.2.3 and V4.05.06 matches 4.5.6.
            run.Access.Versions = "RX FW: V1.02.03\r\nTX FW: V0.00.00\r\nSUB MCU: V4.05.06\r\n";
            run.Go();
            Assert.True(run.Runner.Completed);
        }

        [Fact]
        public void IdentityOfAnUnknownProductIsRefused()
        {
            // OTHER-BOX names no known product, so parsing the identity fails.
            Assert.Throws<InvalidDataException>(() => Identity.Parse("{\"infodata\":[{\"firmware_type\":\"MCU_MAIN\",\"product_name\":\"OTHER-BOX\"}]}"));
        }
    }
}
