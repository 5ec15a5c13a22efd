/*
 * Captures firmware log messages from a chip on a background task and optionally writes them to a
 * file. Start locks a guard and prepares a FIFO for ACMP or APhy addresses. Run then creates a
 * FirmwareLoggerSession and repeats cycles: read pending log messages through the API matching the
 * chip, wrap each in a RemoteLog RIF message, count its bytes and append it to the file. The
 * session paces cycles to the chosen interval and checks for cancellation at each cycle start,
 * which is where Stop takes effect. ReadLogHistory separately dumps the firmware's stored log
 * history into one file.
 */
using System;
using System.IO;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.APhyApp;
using Privito.Communication.Hif;
using Privito.Communication.Logger;
using Privito.Communication.Rif;
using Privito.Discovering;
using Privito.Discovering.Acmp;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Hif;
using Privito.Leaves;
using ValUE.Common.Logging;

namespace ValUE.Business.Logger
{
    public class FirmwareLogger : ITask
    {
        private FirmwareLoggerSession _session;

        public Chip Chip { get; }

        public bool IsSupported => Chip.Family.In(ChipFamily.Va7020, ChipFamily.Va7040, ChipFamily.Va7044, ChipFamily.Va7044Q, ChipFamily.Va7046, ChipFamily.Va7049) || Chip.IsVa7031B0;

        public bool IsEnabled => IsSupported && Chip.Protocol.SupportsVcp();

        public bool IsEnabledLogHistory => Chip.Firmware.Supports(LeafAddresses.LogHistory);

        private readonly Privito.Common.Threading.ThreadSafeGuard _runningGuard = new Privito.Common.Threading.ThreadSafeGuard();

        public bool IsRunning => _runningGuard.IsLocked;

        /// <summary>
        /// Reads 0 when no session exists, including after a run ends, because Run clears _session
        /// in its finally block.
        /// </summary>
        public int BytesRead => _session?.BytesRead ?? default;

        public FirmwareLogger(Chip chip) => Chip = chip;

        public void Start(uint minutes, uint interval, string filename)
        {
            // Returns without starting when a capture already holds the guard.
            if (_runningGuard.TryLock())
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    this.LogStarted();
                    this.PublishStarted();
                    try
                    {
                        // BeforeRun sits inside the try, so a failing FIFO setup is logged as a
                        // failure and AfterRun still runs.
                        BeforeRun();
                        Run(minutes, interval, filename);
                    }
                    catch (OperationCanceledException)
                    {
                        AfterRun();
                        this.LogStopped();
                        return;
                    }
                    catch (Exception exc)
                    {
                        AfterRun();
                        this.LogFailed(exc);
                        return;
                    }
                    // Reached only on normal completion; after cancellation or failure the ACMP
                    // FIFO created in BeforeRun is destroyed in the catch blocks above.
                    AfterRun();
                    this.LogCompleted();
                }).ContinueWith(task =>
                {
                    _runningGuard.Unlock();
                    this.PublishFinished();
                });
            }
        }

        /// <summary>
        /// Only ACMP and APhy addresses get a FIFO initialized; other addresses are read without
        /// one.
        /// </summary>
        private void BeforeRun()
        {
            if (Chip.Address is AcmpNetworkAddress acmpAddress)
            {
                var acmpApi = new AcmpApi(Chip.ActiveTransport);
                acmpApi.FifoInit(acmpAddress.LogicalAddress, acmpAddress.PhysicalAddress);
            }
            else if (Chip.Address is APhyNetworkAddress)
            {
                var hifApi = new APhyAppApi(Chip.ActiveTransport);
                hifApi.FifoInitI2c(Chip);
            }
        }

        /// <summary>
        /// When called directly there is no guard, FIFO setup or teardown, and cancellation or file
        /// errors reach the caller.
        /// </summary>
        public void Run(uint minutes, uint interval, string filename)
        {
            _session = new FirmwareLoggerSession(Chip, filename, minutes, interval);

            FileStream fileStream = null;
            try
            {
                // With a null filename nothing is written, but bytes are still counted for
                // progress.
                fileStream = _session.Filename != null ? File.Create(_session.Filename) : null;

                DateTime time;
                do
                {
                    // The time is taken before the cycle, so a cycle that starts before EndTime
                    // runs in full. The do-while guarantees at least one cycle, even with 0
                    // minutes.
                    time = DateTime.Now;
                    _session.StartCycle();
                    foreach (var message in ReadLogs())
                    {
                        // Each firmware message is serialized, wrapped as a RemoteLog RIF message
                        // and serialized again. The file therefore holds RIF frames, and BytesRead
                        // counts their full length.
                        var bytes = RifSerializer.Serialize(new RifMessage(RifMessageType.RemoteLog, message.Serialize()));
                        _session.BytesRead += bytes.Length;
                        fileStream?.Write(bytes, 0, bytes.Length);
                    }
                    // Progress is published once per cycle, after that cycle's messages are
                    // written.
                    this.PublishProgressChanged();
                    _session.EndCycle();
                }
                while (time < _session.EndTime);
            }
            finally
            {
                // Clearing the session makes BytesRead drop to 0 and Stop do nothing once the run
                // is over.
                _session = null;
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Chooses the API by address type. A failed read is logged and returns an empty array, so
        /// one bad cycle does not end the capture.
        /// </summary>
        private FirmwareLogMessage[] ReadLogs()
        {
            try
            {
                switch (Chip.Address)
                {
                    case AcmpNetworkAddress _:
                        return _session.AcmpApi.FifoVcpGet<RemoteLogLeaf>().On(Chip).Execute().ParseMessages();
                    case APhyNetworkAddress _:
                        return _session.APhyAppApi.FifoVcpGet<RemoteLogLeaf>().On(Chip).Execute().ParseMessages();
                    default:
                        return _session.HifApi.Get<RemoteLogLeaf>().On(Chip).Execute().ParseMessages();
                }
            }
            catch (Exception exc)
            {
                Logs.Get(Chip.PortName).Error($"Failed to read FW logs.", exc);
                return Array.Empty<FirmwareLogMessage>();
            }
        }

        /// <summary>
        /// Teardown errors are logged rather than thrown, so they cannot replace the run's own
        /// outcome in Start.
        /// </summary>
        private void AfterRun()
        {
            if (Chip.Address is AcmpNetworkAddress acmpAddress)
            {
                try
                {
                    var acmpApi = new AcmpApi(Chip.ActiveTransport);
                    acmpApi.FifoDestroy(acmpAddress.LogicalAddress, acmpAddress.PhysicalAddress);
                }
                catch (Exception exc)
                {
                    Logs.Get(Chip.PortName).Error($"Failed to destroy ACMP FIFO.", exc);
                }
            }
        }

        /// <summary>
        /// Reads through the HIF API whatever the address type; errors are logged, not thrown.
        /// </summary>
        public void ReadLogHistory(string filename)
        {
            FileStream fileStream = null;
            try
            {
                var hifApi = new HifApi(Chip.ActiveTransport);
                var messages = hifApi.Get<LogHistoryLeaf>().On(Chip).Execute().ParseMessages();
                // No file is created when the history is empty.
                if (messages.Length == 0)
                {
                    Logs.Get(Chip.PortName).Info($"FW log history is empty.");
                    return;
                }

                fileStream = File.Create(filename);
                foreach (var message in messages)
                {
                    // Uses the same RemoteLog RIF framing as the live capture in Run.
                    var bytes = RifSerializer.Serialize(new RifMessage(RifMessageType.RemoteLog, message.Serialize()));
                    fileStream.Write(bytes, 0, bytes.Length);
                }
                Logs.Get(Chip.PortName).Info($"FW log history saved to \"{filename}\".");
            }
            catch (Exception exc)
            {
                Logs.Get(Chip.PortName).Error($"Failed to read FW log history.", exc);
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        public void Stop()
        {
            if (IsRunning)
            {
                // Takes effect at the next StartCycle, so a cycle that is already reading or
                // sleeping finishes first.
                _session?.Cancellation.Cancel();
            }
        }

        object ITask.Owner => Chip;
        string ITask.Name => "FW Logger";
        bool ITask.IsService => false;
        bool ITask.IsEnabled => IsEnabled;
        bool ITask.IsRunning => IsRunning;
        byte? ITask.Progress => null;
        /// <summary>
        /// Shows the running byte count, which reads 0 outside a run.
        /// </summary>
        string ITask.ProgressDetails => $"Captured Data: {BytesRead}";
        Action<ITask> ITask.OnProgressChanged { get; set; }
        void ITask.Stop() => Stop();

        public static string CombineFilePath(Chip chip)
        {
            // Reuses the RIF logger's path scheme, swapping the "RifLogger_" text in it for
            // "FWLogger_".
            return RifLogger.CombineFilePath(chip.PortName, chip).Replace("RifLogger_", "FWLogger_");
        }
    }

    /// <summary>
    /// Per-run state for FirmwareLogger: the API instance matching the chip's interface type, the
    /// output filename, end time, interval, byte count and a cancellation source.
    /// </summary>
    public class FirmwareLoggerSession
    {
        public Chip Chip { get; }
        public string Filename { get; }
        public AcmpApi AcmpApi { get; }
        public APhyAppApi APhyAppApi { get; }
        public HifApi HifApi { get; }

        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
        public DateTime EndTime { get; }
        public uint Interval { get; }
        public int BytesRead { get; set; }
        private readonly System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

        public FirmwareLoggerSession(Chip chip, string filename, uint minutes, uint inteval)
        {
            Chip = chip;
            Filename = filename;
            // Only one of the three API properties is set; the other two stay null.
            if (Chip.InterfaceType.IsAcmp())
            {
                AcmpApi = new AcmpApi(Chip.ActiveTransport);
            }
            else if (Chip.InterfaceType.IsAPhyApp())
            {
                APhyAppApi = new APhyAppApi(Chip.ActiveTransport);
            }
            else
            {
                HifApi = new HifApi(Chip.ActiveTransport);
            }
            // uint.MaxValue means the capture never times out; for example, 10 gives now plus ten
            // minutes.
            EndTime = minutes == uint.MaxValue ? DateTime.MaxValue : DateTime.Now.AddMinutes(minutes);
            Interval = inteval;
        }

        public void StartCycle()
        {
            Cancellation.Token.ThrowIfCancellationRequested();
            _stopwatch.Restart();
        }

        public void EndCycle()
        {
            // With a 500 ms interval and 120 ms spent reading, the cycle sleeps 380 ms; an
            // interval of 0 never sleeps.
            var sleepDuration = (int)Interval - (int)_stopwatch.ElapsedMilliseconds;
            if (sleepDuration > 0)
            {
                System.Threading.Thread.Sleep(sleepDuration);
            }
        }
    }
}
