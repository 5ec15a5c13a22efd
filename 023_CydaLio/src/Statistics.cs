/*
 * Accumulates results of write/read operations. Append is called once per operation to update the
 * counters and gather error text. Start and Stop drive a private stopwatch, and ToString renders a
 * report whose timing comes from that stopwatch.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace CydaLio
{
    /// <summary>
    /// Collects write/read operation statistics
    /// </summary>
    public class Statistics
    {
        public int Count { get; set; }

        public int WritesSucceeded { get; set; }

        public int ReadsSucceeded { get; set; }

        public int DataMismatch { get; set; }

        public int ErrorLines { get; set; }

        public double StartTimeS { get; set; }

        public double StopTimeS { get; set; }

        public string ErrorLinesText { get; set; } = string.Empty;

        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Passing true starts timing immediately; otherwise Start must be called before ToString
        /// can report a nonzero elapsed time.
        /// </summary>
        public Statistics(bool started = false)
        {
            if (started)
            {
                Start();
            }
        }

        public void Append(bool writeResult, List<string> writeErrors, bool readResult, List<string> readErrors, bool dataMismatch)
        {
            Count++;
            WritesSucceeded += writeResult ? 1 : 0;
            ReadsSucceeded += readResult ? 1 : 0;
            // Both lists must be non-null because Count is read on each; the write errors are
            // appended before the read errors, and each list is joined with newlines.
            ErrorLines += writeErrors.Count + readErrors.Count;
            ErrorLinesText = ErrorLinesText + string.Join("\n", writeErrors) + string.Join("\n", readErrors);
            if (dataMismatch)
            {
                DataMismatch++;
            }
        }

        public override string ToString()
        {
            // Elapsed is read live, so calling ToString before Stop reports the time measured so
            // far.
            var elapsed = stopwatch.Elapsed.TotalSeconds;
            // With Count zero these divisions are done in double arithmetic, so the report shows
            // NaN or infinity rather than throwing.
            var avgOpTime = elapsed / Count;
            // Each operation counts as half a write and half a read: Count 10, writes 9 and reads
            // 7 give 100 * (10 - 16 / 2) / 10 = 20%.
            var errorsPercent = 100d * (Count - (WritesSucceeded + ReadsSucceeded) / 2d) / Count;
            var errorLinesPart = string.IsNullOrEmpty(ErrorLinesText) ? string.Empty : "\nError lines:\n" + ErrorLinesText;
            return "Statistics:\n"
                + string.Format("    count           : {0}\n", Count)
                + string.Format("    writes succeeded: {0}\n", WritesSucceeded)
                + string.Format("    reads succeeded : {0}\n", ReadsSucceeded)
                + string.Format("    data mismatch   : {0}\n", DataMismatch)
                + string.Format("    error lines     : {0}\n", ErrorLines)
                + string.Format("    time elapsed, s : {0:F2}\n", elapsed)
                + string.Format("    avg op time, s  : {0:F2}\n", avgOpTime)
                + string.Format("    errors, %       : {0:F4}{1}\n", errorsPercent, errorLinesPart);
        }

        public void Start()
        {
            stopwatch.Start();
        }

        public void Stop()
        {
            stopwatch.Stop();
        }
    }
}
