/*
 * Validates an Intel HEX firmware file for a VS6320 HDBaseT chip and programs it onto the single
 * local chip over a serial port. LoadValidated first checks the record syntax and checksums line
 * by line. It then parses the file through the Privito library and requires four distinct banks
 * that share one firmware version. Update erases, burns, verifies and resets the chip, then
 * rediscovers it to confirm that the running version matches the file's, mapping each phase onto a
 * 0–100 progress scale. ReleasePort runs from a finally block, so port cleanup happens even when
 * programming throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Rif;
using Privito.Helpers;
using Privito.Images;
namespace BuddyUpdater {
public sealed class PrivitoBackend : IHdbt {
    public string InspectImage(string path) {
        var image = LoadValidated(path);
        return "Privito image parser: " + image.Family + ", " + image.Images.Count + " entries; " + string.Join(", ", image.Images.Select(x => x.BankType + " bank " + x.BankNumber + " " + x.Firmware));
    }
    /// <summary>
    /// LoadValidated guarantees that every bank has the same version, so the first entry stands for
    /// the whole file.
    /// </summary>
    public static string TargetVersion(string path) {
        var image = LoadValidated(path);
        return image.Images[0].Firmware.Version.ToString();
    }
    static MultipleImage LoadValidated(string path) {
        ValidateHex(path);
        var image = Image.Load(path);
        // The file must be a multiple image before the cast on the next line.
        if(image.Family != ChipFamily.VS6320 || !image.IsMultiple) throw new InvalidDataException("Choose a VS6320 four-bank HDBaseT HEX file.");
        var multiple = (MultipleImage)image;
        // Four entries with four distinct bank numbers; the loop below then pins those numbers to
        // exactly 1 through 4.
        if(multiple.Images.Count != 4 || multiple.Images.Select(x => x.BankNumber).Distinct().Count() != 4) throw new InvalidDataException("The HDBaseT HEX must contain all four distinct banks.");
        for(uint bank = 1; bank <= 4; bank++) {
            var layer = multiple.Images.SingleOrDefault(x => x.BankNumber == bank);
            // Odd banks must be Factory_Core and even banks User_Color; for example, bank 3 gives
            // 3 % 2 == 1, so it needs Factory_Core.
            if(layer == null || layer.Family != ChipFamily.VS6320 || layer.BankType != (bank % 2 == 1 ? Privito.Definitions.Flash_t.Factory_Core : Privito.Definitions.Flash_t.User_Color)) throw new InvalidDataException("The HDBaseT HEX has an unsupported bank layout.");
            if(layer.Firmware == null || layer.Firmware.Version.IsEmpty) throw new InvalidDataException("The HDBaseT HEX has no readable firmware version.");
        }
        var expected = multiple.Images[0].Firmware.Version;
        if(multiple.Images.Any(x => x.Firmware.Version != expected)) throw new InvalidDataException("The HDBaseT HEX contains conflicting firmware versions.");
        return multiple;
    }
    /// <summary>
    /// Reads two characters starting at offset as one byte; for example, "1A" gives 1 * 16 + 10 =
    /// 26.
    /// </summary>
    static int HexByte(string text, int offset) {
        int high = HexDigit(text[offset]), low = HexDigit(text[offset + 1]);
        if(high < 0 || low < 0) throw new InvalidDataException("The HDBaseT HEX contains invalid hexadecimal data.");
        return high * 16 + low;
    }
    static int HexDigit(char c) {
        if(c >= '0' && c <= '9') return c - '0'; if(c >= 'A' && c <= 'F') return c - 'A' + 10; if(c >= 'a' && c <= 'f') return c - 'a' + 10; return -1;
    }
    static void ValidateHex(string path) {
        // The file is capped at 64 MiB and must exist and be non-empty before any parsing.
        var info = new FileInfo(path); if(!info.Exists || info.Length == 0 || info.Length > 64 * 1024 * 1024) throw new InvalidDataException("The HDBaseT HEX file is missing, empty or too large.");
        bool end = false, data = false; int lineNumber = 0;
        foreach(var raw in File.ReadLines(path)) {
            lineNumber++; var line = raw.Trim(); if(line.Length == 0) continue;
            // A record is at least ':' plus count, address, type and checksum (2 + 4 + 2 + 2 = 10
            // characters), and its hex part is an even length, so the total is odd. Any non-blank
            // line after the end record is rejected.
            if(end || line.Length < 11 || line[0] != ':' || (line.Length & 1) != 1) throw new InvalidDataException("Invalid HDBaseT HEX record at line " + lineNumber + ".");
            // The length must match the declared count; for example, count 0x10 = 16 requires 11 +
            // 32 = 43 characters.
            int count = HexByte(line, 1); if(line.Length != 11 + count * 2) throw new InvalidDataException("Incomplete HDBaseT HEX record at line " + lineNumber + ".");
            // All bytes, including the trailing checksum, must sum to 0 modulo 256.
            int sum = 0; for(int i = 1; i < line.Length; i += 2) sum += HexByte(line, i); if((sum & 0xff) != 0) throw new InvalidDataException("HDBaseT HEX checksum failed at line " + lineNumber + ".");
            int type = HexByte(line, 7), address = HexByte(line, 3) * 256 + HexByte(line, 5);
            if(type == 0) { if(count > 0) data = true; continue; }
            if(type == 1) { if(count != 0 || address != 0) throw new InvalidDataException("Invalid HDBaseT HEX end record."); end = true; continue; }
            // Types 2 and 4 need a 2-byte payload, and types 3 and 5 need a 4-byte payload, all at
            // address 0. Any other type is rejected.
            if((type == 2 || type == 4) ? (count != 2 || address != 0) : ((type != 3 && type != 5) || count != 4 || address != 0)) throw new InvalidDataException("Unsupported HDBaseT HEX record at line " + lineNumber + ".");
        }
        // The file must have both an end record and at least one non-empty data record.
        if(!end || !data) throw new InvalidDataException("The HDBaseT HEX file is incomplete.");
    }
    public void Update(string portName, string model, string path, Action<int, string> progress, Action<string> log) {
        var image = LoadValidated(path);
        var target = image.Images[0].Firmware.Version;
        // These process-wide settings are applied before the port connection is created.
        Configuration.Get(portName).UartBaudRate = 115200;
        CommunicationOptions.DeviceResponseTimeout = 3000;
        var port = new PortConnection(portName);
        try {
            progress(0, "Finding the local HDBaseT chip");
            port.Discover();
            var locals = port.Chips.Where(c => c.IsLocal && c.Family == ChipFamily.VS6320).ToArray();
            // Requiring exactly one local chip keeps a remote chip from being chosen.
            if(locals.Length != 1) throw new IOException("Exactly one local VS6320 chip is required. No remote device will be programmed.");
            var chip = locals[0];
            log("Local chip: " + chip.FullName + "; side=" + chip.Side + "; gender=" + chip.Gender + "; firmware=" + chip.Firmware);
            // A side of "None" is accepted for any model; otherwise it must be the side the model
            // role (TX or RX) names.
            if(chip.Side != ChipSide.None && chip.Side != (ChipSide)Enum.Parse(typeof(ChipSide), model)) throw new IOException("The local HDBaseT role does not match the detected Buddy model.");
            // Progress is mapped with integer arithmetic: erase 0–10, burn 10–75 and verify 75–99.
            // For example, burn at p = 50 reports 10 + 32 = 42.
            chip.EraseFull(new Reporter((p, s) => progress(p / 10, "Preparing HDBaseT memory")), System.Threading.CancellationToken.None);
            chip.Burn(image, new Reporter((p, s) => progress(10 + p * 65 / 100, "Writing HDBaseT firmware")), System.Threading.CancellationToken.None);
            chip.Verify(image, new Reporter((p, s) => progress(75 + p * 24 / 100, "Reading back HDBaseT firmware")), System.Threading.CancellationToken.None);
            // The 5000 ms wait gives the chip time to restart before it is rediscovered.
            chip.Reset(); Thread.Sleep(5000);
            port.Discover();
            var restarted = port.Chips.SingleOrDefault(c => c.IsLocal && c.Family == ChipFamily.VS6320);
            // Readback alone is not enough; the restarted chip must report the file's version.
            if(restarted == null || restarted.Firmware == null || restarted.Firmware.Version != target) throw new IOException("HDBaseT data was verified, but selected version " + target + " was not confirmed after restart.");
            log("HDBaseT version after restart: " + restarted.Firmware.Version);
            progress(100, "HDBaseT readback and running version verified");
        } finally {
            ReleasePort(portName, port);
        }
    }
    public static void ReleasePort(string portName, PortConnection port) {
        RifTransport.Clear();
        // The nested finally clears the hub and closes the interface even if port.Close throws.
        try { port.Close(); } finally {
            TransportHub.Clear();
            InterfaceFactory.Instance.CloseInterface(portName);
        }
    }
    /// <summary>
    /// Adapts a plain callback to the IProgress tuple the chip operations take, so each phase can
    /// rescale its percentages.
    /// </summary>
    private sealed class Reporter : IProgress<(int value, string status)> {
        private readonly Action<int,string> callback;
        public Reporter(Action<int,string> c) { callback=c; }
        public void Report((int value,string status) p) { callback(p.value,p.status); }
    }
}
}
