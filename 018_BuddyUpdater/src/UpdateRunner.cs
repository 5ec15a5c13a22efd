/*
 * Updates one unit in a fixed order, sending progress to status and details to log. The main
 * controller and video processor images go over the serial wire as Begin, Data and End frames, and
 * each frame must be acknowledged. A text command then switches the unit to HDBaseT update, the
 * wire is closed, and hdbt flashes the chip from hexPath. After the user power cycles the unit, it
 * is reopened for a factory reset, found again, and its reported versions are compared with the
 * package. Any failure leaves Run as an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BuddyUpdater {
    /// <summary>
    /// The whole update of one unit: detect it, send the main controller and video processor
    /// images, switch it to HDBaseT update and flash the HDBaseT chip, wait for the power cycle,
    /// restore factory settings and confirm the running versions.
    /// </summary>
    public sealed class UpdateRunner {
        /// <summary>
        /// The first three are milliseconds for each exchange; End gets 20 s instead of 3 s. The
        /// last two are seconds passed to WaitForMcu.
        /// </summary>
        const int FrameTimeout = 3000, EndTimeout = 20000, TextTimeout = 3000, PowerCycleSeconds = 300, RestartSeconds = 120;
        private readonly IDeviceAccess access;
        private readonly IHdbt hdbt;
        private readonly Action<UpdateEvent> status;
        private readonly Action<string> log;
        /// <summary>
        /// Holds the detected unit's profile key, which Report copies into every event; it stays
        /// null until the first detection.
        /// </summary>
        private string model;

        /// <summary>True while firmware is being written; the window must not close then.</summary>
        public bool Critical { get; private set; }
        /// <summary>True once every version was confirmed.</summary>
        public bool Completed { get; private set; }

        public UpdateRunner(IDeviceAccess access, IHdbt hdbt, Action<UpdateEvent> status, Action<string> log) { this.access = access; this.hdbt = hdbt; this.status = status; this.log = log; }

        public void Run(FirmwarePackage package, string hexPath, string hexHash) {
            // Cleared at the start, so a run that fails never keeps true from an earlier success.
            Completed = false;
            try {
                Report(0, 0, "Checking the connection", "Looking for your Buddy on SERVICE USB");
                var device = access.Detect();
                log("Detected " + device.Name + " (" + device.Model + ") on " + device.Port + " | USB " + device.UsbId);
                // Checked before any wire is opened, so a package for another model never sends a
                // byte.
                if (device.Model != package.Profile.Model) throw new InvalidDataException("This package is for a " + package.Profile.DisplayName + ", but the connected Buddy is a " + Bundle.Profile(device.Model).DisplayName + ". Choose the package for this Buddy.");
                model = device.Model;
                Report(0, 100, "Buddy found", package.Profile.DisplayName + " on " + device.Port);
                using (var wire = access.Open(device)) {
                    // From here until the HDBaseT flash ends, the finally block clears this flag
                    // if an exception occurs.
                    Critical = true;
                    // Stage also picks the Begin target through (stage - 1): stage 1 leaves bit 0
                    // clear for the main controller, and stage 2 sets it for the video processor.
                    Transfer(wire, package.Components[0], 1, "Updating the main controller");
                    Transfer(wire, package.Components[1], 2, "Updating the video processor");
                    Report(3, 0, "Updating HDBaseT", "Switching your Buddy to HDBaseT update");
                    var reply = wire.Text("set hdbt update", TextTimeout);
                    log("set hdbt update: " + reply.Trim());
                    if (reply.IndexOf("HDBT update...", StringComparison.Ordinal) < 0) throw new IOException("The Buddy did not switch to HDBaseT update. Unplug all its cables for 10 seconds, reconnect power and SERVICE USB, then try again.");
                }
                // The serial port is closed above so that the HDBaseT updater can open it.
                access.Delay(1000);
                // The file is hashed again just before flashing, so a file changed after it was
                // selected is refused.
                if (Firmware.Hash(File.ReadAllBytes(hexPath)) != hexHash) throw new IOException("The selected HDBaseT file has changed. Browse to the firmware files again before updating.");
                hdbt.Update(device.Port, package.Profile.Role, hexPath, (percent, text) => Report(3, percent, "Updating HDBaseT", text), log);
                Critical = false;
                Report(4, 0, "Restart power to your Buddy", "Unplug ALL cables—including SERVICE USB, USB-C, HDMI, power and HDBaseT/PoC—for 10 seconds. Reconnect power, then SERVICE USB to the same PC port. We’ll continue automatically.", true);
                // The returned device replaces the old one, because the unit may come back with
                // another port.
                device = access.WaitForMcu(device, PowerCycleSeconds);
                Report(4, 40, "Finishing your update", "Restoring factory settings and checking the running firmware versions");
                using (var wire = access.Open(device)) {
                    // The order matters: "reset" must bring the prompt, and only then does "yes"
                    // confirm it.
                    Expect(wire, "reset", "Sure to RESET", "The Buddy did not offer the factory reset. Save the support log, then try the update again.");
                    Expect(wire, "yes", "Reset...", "The Buddy did not confirm the factory reset. Save the support log, then try the update again.");
                }
                // The unit restarts after the reset; it is looked for again before the version check.
                access.Delay(3000);
                device = access.WaitForMcu(device, RestartSeconds);
                Report(4, 70, "Finishing your update", "Checking the running firmware versions");
                using (var wire = access.Open(device)) CheckVersions(wire.Text("get version", TextTimeout), package);
                Completed = true;
                Report(5, 100, "Your Buddy is up to date", "All three firmware versions were confirmed. Your Buddy is ready to use.");
            }
            finally { Critical = false; }
        }

        private void Transfer(IWire wire, Firmware image, int stage, string title) {
            var data = image.Data;
            log("Sending " + image.File + " (" + data.Length + " bytes, SHA-256 " + image.Sha256 + ")");
            Report(stage, 0, title, "Sending firmware to your Buddy");
            // Example: stage 2 with Flag 0 gives a = 1.
            Send(wire, Protocol.Command(Protocol.Begin, (stage - 1) | image.Flag, data.Length), FrameTimeout);
            int shown = 0;
            // Example: a 2500-byte image gives frames at offsets 0, 1024 and 2048 with counts
            // 1024, 1024 and 452, each addressed at image.Address plus its offset.
            for (int at = 0; at < data.Length; at += Protocol.MaxPayload) {
                int count = Math.Min(Protocol.MaxPayload, data.Length - at);
                Send(wire, Protocol.Frame(Protocol.Data, image.Address + at, count, data, at, count), FrameTimeout);
                // Data progress stops at 95 until End is acknowledged. For 2500 bytes, after the
                // second chunk it is 2048*95/2500 = 77. The long keeps the product from
                // overflowing for images above about 22 MB.
                int percent = (int)((at + count) * 95L / data.Length);
                // An event is sent only when the whole percent changes, so there are at most 95
                // data events per image.
                if (percent != shown) Report(stage, shown = percent, title, "Sending firmware to your Buddy");
            }
            // The CRC-32 is cast to int, which keeps its bit pattern for the four argument bytes.
            Send(wire, Protocol.Command(Protocol.End, (int)FirmwarePackage.Crc32(data), data.Length), EndTimeout);
            Report(stage, 100, title, "Firmware received and checked by your Buddy");
        }

        private static void Send(IWire wire, byte[] frame, int timeout) {
            // Code throws on an incomplete or corrupted reply; a well-formed Nak, or any code
            // other than Ack, gives the refusal message.
            if (Protocol.Code(wire.Exchange(frame, timeout)) != Protocol.Ack) throw new IOException("The Buddy refused the firmware transfer. Save the support log, then try the update again.");
        }

        private void Expect(IWire wire, string command, string answer, string failure) {
            var reply = wire.Text(command, TextTimeout);
            log(command + ": " + reply.Trim());
            if (reply.IndexOf(answer, StringComparison.Ordinal) < 0) throw new IOException(failure);
        }

        /// <summary>
        /// The reply has one "label: V1.2.3" line per processor; the role's "FW" line carries the
        /// main controller and the profile's sub-version label the video processor.
        /// </summary>
        private void CheckVersions(string reply, FirmwarePackage package) {
            log("get version: " + reply.Trim());
            // Each trimmed line must be a label, a colon, then V and dotted digits up to the end.
            // For example, "RX FW: V1.02.3" gives label "RX FW" and version "1.02.3"; other lines
            // are dropped.
            var lines = reply.Split('\r', '\n').Select(x => Regex.Match(x.Trim(), @"^(.+?):\s*V(\d+(?:\.\d+)*)$")).Where(x => x.Success).ToArray();
            // The first line whose label matches exactly wins; null if none matches.
            Func<string, string> reported = label => lines.Where(x => x.Groups[1].Value == label).Select(x => x.Groups[2].Value).FirstOrDefault();
            string main = reported(package.Profile.Role + " FW"), sub = reported(package.Profile.SubVersionLabel);
            // The main controller is checked first, so a video processor mismatch is reported only
            // when the main version matched.
            if (!SameVersion(main, package.MainVersion)) throw new InvalidDataException("The main controller reports version " + (main ?? "none") + " instead of " + package.MainVersion + ". Save the support log, then try the update again.");
            if (!SameVersion(sub, package.SubVersion)) throw new InvalidDataException("The video processor reports version " + (sub ?? "none") + " instead of " + package.SubVersion + ". Save the support log, then try the update again.");
        }

        /// <summary>Compares versions part by part as numbers, so 1.02.03 equals 1.2.3.</summary>
        private static bool SameVersion(string reported, string expected) {
            // A null reported version never matches. Part counts must agree, so 1.2 differs from
            // 1.2.0; a part too large for int makes int.Parse throw.
            return reported != null && reported.Split('.').Select(int.Parse).SequenceEqual(expected.Split('.').Select(int.Parse));
        }

        private void Report(int stage, int percent, string title, string detail, bool powerCycle = false) {
            status(new UpdateEvent { Stage = stage, Percent = percent, Title = title, Detail = detail, Model = model, NeedsPowerCycle = powerCycle });
        }
    }
}
