/*
 * Simulates a connected device and an HDBaseT updater so the update flow can run without hardware.
 * SimulatedAccess builds a device identity from the package's component metadata, records opens,
 * waits, text commands and sent packets, and fails at the step named in FailAt. SimulatedHdbt
 * counts updates and reports progress unless Fail is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace BuddyUpdater {
  /// <summary>
  /// Simulated model of a supported device.
  /// </summary>
  public sealed class SimulatedAccess : IDeviceAccess {
    /// <summary>
    /// Opens and Waits count calls; DelayMs scales every simulated sleep, and 0 disables them.
    /// </summary>
    public int Opens, Waits, DelayMs;
    public Identity Device;
    public string Versions;
    public readonly List<byte[]> Sent = new List<byte[]>();
    public readonly List<string> Actions = new List<string>();
    /// <summary>
    /// Step to fail at: "detect", "reconnect", "transfer", "switch", "resetprompt" or "reset"; an
    /// empty string means no failure.
    /// </summary>
    public string FailAt = "";
    public SimulatedAccess(FirmwarePackage package, int delay = 0) {
      DelayMs = delay;
      var p = package.Profile;
      // Takes each component's first metadata object as a clone, so later edits leave the package
      // untouched.
      var fields = new JArray(package.Components.Select(f => f.Metadata[0].DeepClone()));
      if (p.Model == "HDMI-RX") {
        // For HDMI-RX, a copy of the MCU_MAIN entry with a new pif_index is added; First throws if
        // no MCU_MAIN entry exists.
        var rx = (JObject)fields.First(x => (string)x["firmware_type"] == "MCU_MAIN").DeepClone();
        rx["pif_index"] = "2020000";
        fields.Add(rx);
      }
      Device = Identity.Parse(new JObject(new JProperty("infodata", fields)).ToString());
      Device.Port = Device.UsbId = "SIMULATION";
      // With role TX and main version 1.02, this gives "TX FW: V1.02" and then "RX FW: V0.00.00".
      Versions = p.Role + " FW: V" + package.MainVersion + "\r\n" + (p.Role == "TX" ? "RX" : "TX") + " FW: V0.00.00\r\n";
      if (p.SubVersionLabel == "SUB MCU2") Versions += "SUB MCU1: V7.92.197.255\r\n";
      Versions += p.SubVersionLabel + ": V" + package.SubVersion + "\r\n";
    }
    public Identity Detect() { Actions.Add("detect"); if (FailAt == "detect") throw new IOException("Simulated connection failure"); return Device; }
    public IWire Open(Identity device) { Opens++; Actions.Add("open"); return new SimWire(this); }
    public Identity WaitForMcu(Identity device, int seconds) { Waits++; Actions.Add("wait:" + seconds); if (FailAt == "reconnect") throw new TimeoutException("Simulated reconnection failure"); Delay(1000); return Device; }
    /// <summary>
    /// Sleeps at most DelayMs*10: with DelayMs 50, Delay(1000) sleeps 500 ms.
    /// </summary>
    public void Delay(int ms) { if (DelayMs > 0) Thread.Sleep(Math.Min(ms, DelayMs * 10)); }
    private sealed class SimWire : IWire {
      private readonly SimulatedAccess owner;
      public SimWire(SimulatedAccess o) { owner = o; }
      /// <summary>
      /// The packet is recorded before the failure check, and any exchange that does not fail
      /// returns the same Protocol.Command(0x08, 0, 0) reply.
      /// </summary>
      public byte[] Exchange(byte[] b, int timeout) { owner.Sent.Add(b); if (owner.FailAt == "transfer") throw new IOException("Simulated transfer failure"); if (owner.DelayMs > 0) Thread.Sleep(owner.DelayMs / 10); return Protocol.Command(0x08, 0, 0); }
      /// <summary>
      /// Any command not listed here throws InvalidOperationException.
      /// </summary>
      public string Text(string command, int timeout) { owner.Actions.Add("text:" + command); if (command == "set hdbt update") return owner.FailAt == "switch" ? "set hdbt update\r\n" : "HDBT update...\r\n"; if (command == "reset") return owner.FailAt == "resetprompt" ? "No reset prompt" : "Sure to RESET to default settings? Type \"Yes\" after next prompt to confirm..."; if (command == "yes") return owner.FailAt == "reset" ? "Reset cancel..." : "Reset..."; if (command == "get version") return owner.Versions; throw new InvalidOperationException(command); }
      public void Dispose() {}
    }
  }
  public sealed class SimulatedHdbt : IHdbt {
    public int Updates;
    public bool Fail;
    public string LastRole;
    public Action<string> Trace;
    private readonly int delay;
    public SimulatedHdbt(int ms = 0) { delay = ms; }
    public string InspectImage(string path) => "Simulated HDBaseT image check";
    public void Update(string port, string model, string path, Action<int, string> progress, Action<string> log) {
      Updates++;
      LastRole = model;
      if (Trace != null) Trace("hdbt");
      if (Fail) throw new IOException("Simulated HDBaseT verification failure");
      // Steps from 0 to 100 in steps of 5, giving 21 progress calls.
      for (int percent = 0; percent <= 100; percent += 5) {
        progress(percent, "SIMULATION: HDBaseT transfer and verification");
        if (delay > 0) Thread.Sleep(delay);
      }
    }
  }
}
