using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Privito.Common;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// The CSV log of a run. Four header rows name each column's port, device, chip and target
    /// (first cell "Port", "Device", "Chip", "Timestamp"); each sample row holds the time and one
    /// value per column. With EncryptOutput every line is written EncDec-encrypted.
    /// </summary>
    public class CustomMonitorLogWriter : IDisposable
    {
        public const string DefaultTimestampFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly CustomMonitorSession _session;
        private readonly StreamWriter _writer;

        public CustomMonitorLogWriter(CustomMonitorSession session)
        {
            _session = session;
            _writer = new StreamWriter(session.LogFile);
            var columns = session.ChipSessions.SelectMany(x => x.Targets.Select(t => (x.Chip, t.Name))).ToList();
            WriteLine("Port", columns.Select(x => x.Chip.CustomMonitoringPortName()));
            WriteLine("Device", columns.Select(x => x.Chip.Unit?.Name));
            WriteLine("Chip", columns.Select(x => x.Chip.Name));
            WriteLine("Timestamp", columns.Select(x => x.Name));
        }

        /// <summary>
        /// A chip without a frame gets NoValue in all its columns, like a value that was not read.
        /// </summary>
        public void Write(DateTime timestamp, IEnumerable<CustomMonitorSample> frames)
        {
            var values = _session.ChipSessions.SelectMany(chip =>
            {
                var frame = frames.FirstOrDefault(x => x.Chip == chip.Chip);
                return chip.Targets.Select(t => frame?.Fields.FirstOrDefault(x => x.Name == t.Name)?.Value ?? double.NaN);
            });
            var format = string.IsNullOrEmpty(_session.TimestampFormat) ? DefaultTimestampFormat : _session.TimestampFormat;
            WriteLine(timestamp.ToString(format, CultureInfo.InvariantCulture),
                values.Select(x => double.IsNaN(x) ? _session.NoValue : x.ToString(CultureInfo.InvariantCulture)));
        }

        private void WriteLine(string first, IEnumerable<string> cells)
        {
            var line = string.Join(",", new[] { first }.Concat(cells));
            if (_session.EncryptOutput)
                EncDec.Write(_writer, line + Environment.NewLine);
            else
                _writer.WriteLine(line);
            _writer.Flush();
        }

        public void Dispose() => _writer.Dispose();
    }

    /// <summary>
    /// The series of one chip in a loaded log.
    /// </summary>
    public class CustomMonitorLogChip
    {
        public string PortName { get; set; }
        public string DeviceName { get; set; }
        public string ChipName { get; set; }
        public List<CustomMonitorSeries> Series { get; } = new List<CustomMonitorSeries>();
    }

    /// <summary>
    /// Reads a plain-text log written by CustomMonitorLogWriter back into series; a cell that is
    /// not a number gives a NaN point. Encrypted logs must be decrypted first.
    /// </summary>
    public class CustomMonitorLogLoader
    {
        public List<CustomMonitorLogChip> LoadLog(string path)
        {
            var rows = File.ReadAllLines(path).Where(x => x.Length > 0).Select(x => x.Split(',')).ToList();
            if (rows.Count < 4 || rows[0][0] != "Port" || rows[3][0] != "Timestamp")
                throw new FormatException($"'{path}' is not a custom monitoring log.");

            var chips = new List<CustomMonitorLogChip>();
            var series = new List<CustomMonitorSeries>();
            for (var i = 1; i < rows[3].Length; i++)
            {
                var chip = chips.FirstOrDefault(x => x.PortName == rows[0][i] && x.DeviceName == rows[1][i] && x.ChipName == rows[2][i]);
                if (chip == null)
                    chips.Add(chip = new CustomMonitorLogChip { PortName = rows[0][i], DeviceName = rows[1][i], ChipName = rows[2][i] });

                var item = new CustomMonitorSeries(new CustomMonitorTargetConfig { Name = rows[3][i], Index = chip.Series.Count }, chip.PortName, chip.DeviceName, chip.ChipName);
                chip.Series.Add(item);
                series.Add(item);
            }

            foreach (var row in rows.Skip(4))
            {
                var timestamp = DateTime.Parse(row[0], CultureInfo.InvariantCulture);
                for (var i = 1; i < row.Length && i <= series.Count; i++)
                {
                    var value = double.TryParse(row[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN;
                    series[i - 1].AddLast(new CustomMonitorPoint(timestamp, value));
                }
            }

            return chips;
        }
    }
}
