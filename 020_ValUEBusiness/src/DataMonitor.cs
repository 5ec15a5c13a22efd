/*
 * Polls one chip's monitoring target in a loop, hands each sample to SampleReceived subscribers
 * and, in a timed run with a file name, appends it to a CSV log. A single guard lets one loop run
 * at a time; _isTimedRun tells whether the holder is a timed run or a plain poll. _session holds
 * the running loop's session so Cancel, StopPolling, ITask.Stop and the push methods can reach it.
 * Start waits on a worker task for a poll to free the guard. When a timed run ends, Execute
 * restarts polling if a view still asked for it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Business.Monitoring;

namespace ValUE.Business
{
    /// <summary>
    /// Data monitoring of one chip: polls the chip's monitoring target once a second, raises
    /// SampleReceived for every poll and, in a timed run, writes the fields of every poll as a CSV
    /// line to the log file. Polling without a log runs while a monitoring view asks for it
    /// (StartPolling/StopPolling); a timed run (Start) replaces it.
    /// </summary>
    public class DataMonitor : ITask
    {
        private readonly Chip _chip;
        /// <summary>
        /// Taken before a loop starts and released in Execute's finally; IsRunning and IsPolling
        /// both combine it with _isTimedRun.
        /// </summary>
        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
        private DataMonitorSession _session;
        private bool _isTimedRun;
        /// <summary>
        /// Recorded even when StartPolling cannot start a loop, so the end of a timed run can
        /// resume polling.
        /// </summary>
        private bool _pollingRequested;

        public DataMonitor(Chip chip)
        {
            _chip = chip;
        }

        public event Action<DataMonitorSampleReceivedEventArgs> SampleReceived;

        /// <summary>
        /// True while a timed run is going on (polling alone does not count).
        /// </summary>
        public bool IsRunning => _runningGuard.IsLocked && _isTimedRun;

        public bool IsPolling => _runningGuard.IsLocked && !_isTimedRun;

        public bool IsSupported => CreateTarget(_chip) != null;

        public bool IsEnabled => IsSupported && !_chip.IsWaitState && !_chip.IsWaitForHost;

        public bool LoggingEnabled { get; private set; }

        /// <summary>
        /// Bytes written to the current log, header included; reset to 0 when a new log is opened.
        /// </summary>
        public long WrittenBytes { get; private set; }

        /// <summary>
        /// Starts a timed run of the given minutes that logs to filename (null: no log). A polling
        /// run is stopped first; a second timed run is ignored.
        /// </summary>
        public void Start(uint minutes, string filename, DataMonitorSettings settings = null)
        {
            // A second timed run returns here; a polling run's session is cancelled so its loop
            // ends and frees the guard.
            if (IsRunning)
                return;

            _session?.Cancellation.Cancel();
            Task.Run(() =>
            {
                // Waits for the polling run to release the guard.
                while (!_runningGuard.TryLock())
                {
                    // Another Start took the guard meanwhile, so this one gives up.
                    if (IsRunning)
                        return;
                    System.Threading.Thread.Sleep(10);
                }

                _isTimedRun = true;
                var session = new DataMonitorSession(_chip, minutes, filename);
                session.ApplySettings(settings);
                Execute(session, timed: true);
            });
        }

        public void Cancel()
        {
            if (IsRunning)
                _session?.Cancellation.Cancel();
        }

        /// <summary>
        /// Polls without logging until StopPolling; nothing happens while a run is going on.
        /// </summary>
        public void StartPolling()
        {
            _pollingRequested = true;
            // The request is kept first; if the chip is not enabled or any loop holds the guard,
            // nothing starts now. A poll session has 0 minutes and no file.
            if (!IsEnabled || !_runningGuard.TryLock())
                return;

            _isTimedRun = false;
            Task.Run(() => Execute(new DataMonitorSession(_chip, 0, null), timed: false));
        }

        public void StopPolling()
        {
            _pollingRequested = false;
            if (IsPolling)
                _session?.Cancellation.Cancel();
        }

        /// <summary>
        /// Forwarded to the running loop's session; does nothing when no loop runs.
        /// </summary>
        public void PushResetMaxErr() => _session?.PushResetMaxErr();

        public void PushAPhyRxCountersReset(byte phyId) => _session?.PushAPhyRxCountersReset(phyId);

        private void Execute(DataMonitorSession session, bool timed)
        {
            // Set first so Cancel and the push methods reach this loop.
            _session = session;
            if (timed)
            {
                this.LogStarted();
                this.PublishStarted();
            }

            try
            {
                Run(session, timed);
                if (timed)
                    this.LogCompleted();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is a normal end; only a timed run logs it.
                if (timed)
                    this.LogStopped();
            }
            catch (Exception ex)
            {
                this.LogFailed(ex);
            }
            finally
            {
                // Cleared before the guard is released, so a loop that takes the guard next and
                // sets its own session is not wiped out.
                _session = null;
                LoggingEnabled = false;
                _runningGuard.Unlock();
                // After a timed run, progress subscribers are notified once more, and polling
                // restarts if a view still asks for it; the guard is already free, so StartPolling
                // can take it.
                if (timed)
                {
                    ((ITask)this).OnProgressChanged?.Invoke(this);
                    this.PublishFinished();
                    // A view that is still open goes back to polling.
                    if (_pollingRequested)
                        StartPolling();
                }
            }
        }

        private void Run(DataMonitorSession session, bool timed)
        {
            var target = CreateTarget(_chip) ?? throw new NotSupportedException($"Data monitoring is not supported for {_chip.Family}.");
            target.Init(session);
            var context = new DataMonitorContext();

            StreamWriter log = null;
            try
            {
                if (timed && session.Filename != null)
                {
                    // The log's folder is created first; the writer then truncates any existing
                    // file.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(session.Filename)));
                    log = new StreamWriter(session.Filename, false, Encoding.UTF8);
                    WrittenBytes = 0;
                    LoggingEnabled = true;
                }

                // The header comes from the field names of the first logged sample and is written
                // once.
                var headerWritten = false;
                while (true)
                {
                    session.StartCycle();

                    target.BeforeGetSample();
                    var sample = new DataMonitorSample();
                    target.QueryModes(sample, context);
                    target.QueryData(sample, context);
                    target.AfterGetSample();
                    target.Calculate(sample);
                    // This sample's modes are kept in the context, which the next sample's
                    // QueryModes and QueryData receive.
                    context.PrevOperationMode = sample.OperationMode;
                    context.PrevAutoLppfMode = sample.AutoLppfMode;

                    if (log != null)
                    {
                        var fields = target.GetFields(sample).ToArray();
                        if (!headerWritten)
                        {
                            WriteLine(log, string.Join(",", fields.Select(x => x.Name)));
                            headerWritten = true;
                        }
                        WriteLine(log, string.Join(",", fields.Select(x => x.FormattedValue)));
                    }

                    SampleReceived?.Invoke(new DataMonitorSampleReceivedEventArgs(session, sample));
                    ((ITask)this).OnProgressChanged?.Invoke(this);

                    // A timed run stops after the first sample stamped at or after the session's
                    // end time, so that sample is still logged and announced. A poll leaves the
                    // loop only through an exception, which Execute handles.
                    if (timed && sample.Timestamp >= session.EndTime)
                        break;

                    session.EndCycle();
                }
            }
            finally
            {
                // The log is closed on every exit, including cancellation.
                log?.Dispose();
            }
        }

        private void WriteLine(StreamWriter log, string line)
        {
            log.WriteLine(line);
            log.Flush();
            // Counts the line and the writer's newline in the log's encoding; with a "\r\n"
            // newline, "a,b" adds 5 bytes.
            WrittenBytes += log.Encoding.GetByteCount(line + log.NewLine);
        }

        /// <summary>
        /// The monitoring target for the chip's family and protocol; null when the chip has none.
        /// </summary>
        private static IDataMonitorTarget CreateTarget(Chip chip)
        {
            // The first matching family wins; Ayalon, Dan and Vs3K pick their HIF1 or VCP target
            // by the protocol.
            var hif1 = chip.Protocol.SupportsHif1();
            if (chip.Family.IsAPhy())
                return new Va70xxDataMonitorTarget(chip);
            if (chip.Family.IsVa60xx())
                return new Va6kDataMonitorTarget(chip);
            if (chip.Family == ChipFamily.Ayalon)
                return hif1 ? new AyalonHif1DataMonitorTarget(chip) : new AyalonVcpDataMonitorTarget(chip);
            if (chip.Family == ChipFamily.Dan)
                return hif1 ? new DanHif1DataMonitorTarget(chip) : new DanVcpDataMonitorTarget(chip);
            if (chip.Family == ChipFamily.Vs3K)
                return hif1 ? new Vs3kHif1DataMonitorTarget(chip) : new Vs3kVcpkDataMonitorTarget(chip);
            return null;
        }

        /// <summary>
        /// e.g. "DataMonitor_0001_A(L)_2024-01-31_12-00-00_1.2.3_Fw010203_desc.csv".
        /// </summary>
        public static string GenerateLogFilename(Chip chip, string toolVersion, string description)
        {
            // 0 when the address is not a VcpNetworkAddress; printed as four hex digits, so 26
            // becomes "001A". The side appears only for families that have sides, the date is
            // local time, and firmware 1.2.3 becomes "Fw010203". A blank description adds nothing;
            // otherwise it is trimmed and prefixed with "_".
            int subsystemId = chip.Address is VcpNetworkAddress address ? address.SubsystemId : 0;
            string chipSite = chip.Family.HasSides() ? chip.Side.ToString() : string.Empty;
            string local = chip.IsLocal ? "(L)" : "(R)";
            string dateTime = $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
            var version = chip.FirmwareVersion;
            string firmware = $"Fw{version.Major:D2}{version.Minor:D2}{version.Patch:D2}";
            string suffix = string.IsNullOrWhiteSpace(description) ? string.Empty : $"_{description.Trim()}";

            return $"DataMonitor_{subsystemId:X4}_{chipSite}{local}_{dateTime}_{toolVersion}_{firmware}{suffix}.csv";
        }

        #region ITask

        object ITask.Owner => _chip;

        string ITask.Name => "Data Monitoring";

        bool ITask.IsService => false;

        bool ITask.IsEnabled => IsEnabled;

        bool ITask.IsRunning => IsRunning;

        byte? ITask.Progress => null;

        string ITask.ProgressDetails => null;

        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop()
        {
            // Clearing the request keeps a timed run that ends from restarting polling; whichever
            // loop runs is cancelled.
            _pollingRequested = false;
            _session?.Cancellation.Cancel();
        }

        #endregion
    }
}
