/*
 * Finds the one Buddy attached over a serial port and finds it again after it restarts. Detect
 * takes every listed device that has a port and a zero Error and sends each the get_device_name
 * JSON command through a SerialWire. ReadIdentity pulls brace-balanced JSON objects out of the raw
 * reply and returns the first one that carries infodata or name. WaitForMcu later polls the device
 * list once a second for the same USB id and checks that the product read back has not changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BuddyUpdater {
    public sealed class DeviceAccess : IDeviceAccess {
        private readonly Action<string> log;
        public DeviceAccess(Action<string> logger) { log = logger; }
        public Identity Detect() {
            var ports = WindowsDevices.List().Where(x => x.Port != null && x.Error == 0).ToArray();
            if (ports.Length == 0) throw new IOException("No working Buddy service port was found. Check the SERVICE USB cable and power.");
            var found = new List<Identity>();
            foreach (var port in ports) {
                try { found.Add(ReadIdentity(port)); }
                catch (Exception error) { log("Port " + port.Port + ": " + error.Message); }
            }
            if (found.Count == 0) throw new IOException("No supported Buddy responded. Close other serial tools, power-cycle the Buddy, and check that the cable is in its SERVICE port.");
            // Ports that fail are only logged, and exactly one identity must remain, so both zero
            // and two answering devices stop here.
            if (found.Count > 1) throw new IOException("More than one Buddy is connected. Leave only the Buddy you want to update connected to SERVICE USB, then select Update again.");
            return found[0];
        }
        private Identity ReadIdentity(UsbDevice device) {
            using (var wire = new SerialWire(device.Port)) {
                const string command = "{\"guihead\":\"get_device_name\"}";
                var raw = wire.Text(command, 4000);
                log("Identity from " + device.Port + ": " + raw);
                foreach (var candidate in JsonObjects(raw)) {
                    try {
                        var obj = JObject.Parse(candidate);
                        // Objects without infodata and name are skipped, such as an echo of the
                        // command itself. A JSON error in one candidate moves on to the next.
                        if (obj["infodata"] == null && obj["name"] == null) continue;
                        var id = Identity.Parse(candidate);
                        id.Port = device.Port; id.UsbId = device.Id;
                        return id;
                    } catch (JsonException) {}
                }
            }
            throw new IOException("No valid Buddy identity response.");
        }
        /// <summary>
        /// Yields each top-level {...} span in order, ignoring braces inside quoted strings and
        /// honouring backslash escapes. For x{"a":"}"}y{ it yields only {"a":"}"}, because an
        /// object that never closes is dropped.
        /// </summary>
        public static IEnumerable<string> JsonObjects(string raw) {
            int depth = 0, start = -1; bool inString = false, escape = false;
            for (int i = 0; i < raw.Length; i++) {
                char c = raw[i];
                if (inString) { if (escape) escape = false; else if (c == '\\') escape = true; else if (c == '"') inString = false; continue; }
                // Quotes count only inside an object, so a stray quote in the surrounding text
                // cannot hide a following brace.
                if (c == '"' && depth > 0) { inString = true; continue; }
                if (c == '{') { if (depth++ == 0) start = i; continue; }
                if (c == '}' && depth > 0 && --depth == 0) { yield return raw.Substring(start, i - start + 1); }
            }
        }
        public IWire Open(Identity device) { return new SerialWire(device.Port); }
        public Identity WaitForMcu(Identity previous, int seconds) {
            var stopwatch = Stopwatch.StartNew(); string last = "";
            while (stopwatch.Elapsed.TotalSeconds < seconds) {
                var device = WindowsDevices.List().SingleOrDefault(x => string.Equals(x.Id, previous.UsbId, StringComparison.OrdinalIgnoreCase) && x.Port != null && x.Error == 0);
                // A different model or name aborts at once. Any other failure is kept in last, and
                // polling continues until the time runs out.
                if (device != null) { try { var id = ReadIdentity(device); if (id.Model != previous.Model || !string.Equals(id.Name, previous.Name, StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("A different product was connected during the update."); return id; } catch (InvalidDataException) { throw; } catch (Exception e) { last = e.Message; } }
                Thread.Sleep(1000);
            }
            // The last recorded failure message is appended to help explain the timeout.
            throw new TimeoutException("The Buddy did not return to its main controller service port. Unplug all its cables for 10 seconds, then reconnect power and SERVICE USB to the same PC port. " + last);
        }
        public void Delay(int milliseconds) { Thread.Sleep(milliseconds); }
    }
}
