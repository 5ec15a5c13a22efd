/*
 * Writes monitoring samples to a file as comma-separated rows, a header first and then one row per
 * sample, with a lock so that row writes and disposal do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ValUE.Business.Resources;

namespace ValUE.Business.Mon
{
    public class LmToolLogger : IDisposable
    {
        private StreamWriter _writer;
        private readonly object _locker = new object();

        public long WrittenBytes => _writer?.BaseStream?.Length ?? 0;

        public LmToolLogger(string filename)
        {
            // AutoFlush pushes each line to the file at once, so WrittenBytes reads the file's
            // current length.
            _writer = new StreamWriter(filename) { AutoFlush = true };
        }

        public void WriteHeader(IEnumerable<string> names)
        {
            names = new string[] { "Timestamp", " __TickCount" }.Concat(names);

            var header = string.Join(", ", names);

            // The "sep=," line tells spreadsheet programs such as Excel to split columns on
            // commas.
            _writer.WriteLine("\"sep=,\"");
            _writer.WriteLine(header);
        }

        public void Log(LmToolSample sample)
        {
            // Each row holds the formatted timestamp, its raw tick count and then the values, with
            // a null value written as "(null)".
            var entry = $"{sample.Timestamp.ToString(MonitoringResources.TimestampFormat, CultureInfo.InvariantCulture)}, {sample.Timestamp.Ticks}, {string.Join(", ", sample.Values.Select(x => x?.ToString() ?? "(null)"))}";

            WriteRow(entry);
        }

        public void WriteRow(string message)
        {
            lock (_locker)
            {
                // After Dispose the writer is null, so rows logged later are dropped instead of
                // throwing.
                if (_writer != null && _writer.BaseStream != null)
                    _writer.WriteLine(message);
            }
        }

        public void Dispose()
        {
            lock (_locker)
            {
                _writer?.Close();
                _writer = null;
            }
        }
    }
}
