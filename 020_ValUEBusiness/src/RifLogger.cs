/*
 * Captures a UART port's RIF firmware log stream in the background, either saving it as RIF log
 * frames or watching it for a logger beacon. Start and StartLoggerBeaconMode both go through Run,
 * which takes the running guard and starts one task. That task polls the RIF transport every 100
 * ms until the deadline passes or Cancel is called. Each batch of logs goes to Write or
 * HandleBeacons, depending on the mode. Cancel, the ITask Stop and a found beacon all end the loop
 * through the same cancellation source. The guard is released in the task's finally block, so only
 * one capture per logger runs at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privito.Communication;
using Privito.Discovering;
using Privito.Communication.Logger;
using Privito.Communication.Rif;
using Privito.Common.Threading;
using ValUE.Common.Settings;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// Captures the RIF firmware log stream of a UART port to a file (or the logger pipe), as RIF
    /// log frames. In beacon mode it listens for a logger beacon instead, which tells the port's
    /// MAC (see BeaconMarker).
    /// </summary>
    public class RifLogger : ITask
    {
        /// <summary>
        /// Text at the start of a beacon log message; the 6 bytes after it are the MAC of the chip
        /// that sends its log over this port.
        /// </summary>
        public const string BeaconMarker = "LOGGER_BEACON:";

        /// <summary>
        /// File opened with OpenOrCreate rather than Create, so it is not truncated when the
        /// capture starts.
        /// </summary>
        public static readonly string PipePath = Path.Combine(Path.GetTempPath(), "ValUE.RifLogger.pipe");

        /// <summary>
        /// Locked by Run and unlocked when its task ends; IsRunning reads it.
        /// </summary>
        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
        /// <summary>
        /// Replaced on every run; Cancel acts on the most recent run only.
        /// </summary>
        private CancellationTokenSource _cancellation;

        public RifLogger(Port port)
        {
            Port = port;
        }

        public Port Port { get; }

        public RifLoggerMode Mode { get; private set; }

        public bool IsSupported => Port.Type == InterfaceType.Uart && CommunicationOptions.RifBackgroundThreadEnabled;

        public bool IsRunning => _runningGuard.IsLocked;

        public int BytesRead { get; private set; }

        /// <summary>
        /// Captures for the given seconds (uint.MaxValue: until Cancel) into path.
        /// </summary>
        public void Start(uint seconds, string path)
        {
            // uint.MaxValue is mapped to DateTime.MaxValue in Run, so the capture then stops only
            // through Cancel.
            Run(RifLoggerMode.Default, seconds, path);
        }

        /// <summary>
        /// Listens for a logger beacon for the given seconds; a beacon sets Port.LoggerBeaconMac.
        /// </summary>
        public void StartLoggerBeaconMode(int seconds)
        {
            Run(RifLoggerMode.LoggerBeaconMode, (uint)seconds, null);
        }

        public void Cancel()
        {
            // Null-safe before the first run; cancelling wakes the loop's 100 ms wait at once
            // instead of waiting out the interval.
            _cancellation?.Cancel();
        }

        private void Run(RifLoggerMode mode, uint seconds, string path)
        {
            // A second call while a capture is running, or on a non-UART port, returns without
            // doing anything and does not report it.
            if (!IsSupported || !_runningGuard.TryLock())
                return;

            Mode = mode;
            BytesRead = 0;
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            // For example, seconds = 30 gives a deadline 30 seconds from now, which the loop
            // checks once per poll.
            var endTime = seconds == uint.MaxValue ? DateTime.MaxValue : DateTime.Now.AddSeconds(seconds);

            Task.Run(() =>
            {
                // Only file captures announce start and finish; beacon listening runs quietly.
                if (mode == RifLoggerMode.Default)
                {
                    this.LogStarted();
                    PubSubEvents.EventAggregator.Publish(new RifLoggerStartedEvent(Port));
                }

                Stream output = null;
                try
                {
                    var transport = RifTransport.GetOrCreate(Port.Interface);
                    RifTransport.TryUnpause(Port.Interface);
                    if (path != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                        // path is null in beacon mode, or when Start is given none; output then
                        // stays null and Write only counts bytes.
                        output = new FileStream(path, path == PipePath ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.Read);
                    }

                    // Reading starts from the transport's latest timestamp, and each batch moves
                    // it to the newest log received, so every GetLogs call asks only from there
                    // on.
                    var timestamp = transport.GetLastTimestamp();
                    while (!token.IsCancellationRequested && DateTime.Now < endTime)
                    {
                        var logs = transport.GetLogs(timestamp);
                        if (logs.Length > 0)
                        {
                            timestamp = logs.Last().Timestamp;
                            if (mode == RifLoggerMode.LoggerBeaconMode)
                                HandleBeacons(logs);
                            else
                                Write(output, logs);
                        }
                        token.WaitHandle.WaitOne(100);
                    }

                    if (mode == RifLoggerMode.Default)
                        this.LogCompleted();
                }
                catch (Exception ex)
                {
                    this.LogFailed(ex);
                }
                finally
                {
                    output?.Dispose();
                    // The guard is unlocked in finally, so a failed run, such as one whose output
                    // file cannot be created, does not block the next Start.
                    _runningGuard.Unlock();
                    if (mode == RifLoggerMode.Default)
                    {
                        PubSubEvents.EventAggregator.Publish(new RifLoggerFinishedEvent(Port));
                        this.PublishFinished();
                    }
                }
            });
        }

        private void Write(Stream output, FirmwareLogMessage[] logs)
        {
            foreach (var log in logs)
            {
                var bytes = RifSerializer.Serialize(new RifMessage(RifMessageType.Log, log.Serialize()));
                output?.Write(bytes, 0, bytes.Length);
                // BytesRead counts the framed RIF bytes, not the raw log data, and it is counted
                // even when there is no output stream.
                BytesRead += bytes.Length;
            }
            output?.Flush();
            PubSubEvents.EventAggregator.Publish(new RifLoggerBytesReadEvent(Port, BytesRead));
        }

        private void HandleBeacons(FirmwareLogMessage[] logs)
        {
            var marker = System.Text.Encoding.ASCII.GetBytes(BeaconMarker);
            foreach (var log in logs)
            {
                var data = log.Data;
                // The length check makes sure the full MAC follows the marker. With the 14-byte
                // marker and a 6-byte MAC, a message needs at least 20 bytes.
                if (data.Length >= marker.Length + MacAddress.Length && data.Take(marker.Length).SequenceEqual(marker))
                {
                    Port.LoggerBeaconMac = new MacAddress(data.Skip(marker.Length).Take(MacAddress.Length).ToArray());
                    // Cancel only stops the loop after this batch, so a later beacon in the same
                    // batch overwrites the MAC.
                    Cancel();
                }
            }
        }

        /// <summary>
        /// e.g. "&lt;RifLoggerDirectory&gt;/RifLogger_COM3_00-11-22-33-44-55_2024-01-31_12-00-00.rif";
        /// the chip's MAC (or unique id) names the source when known.
        /// </summary>
        public static string CombineFilePath(string portName, Chip chip, MacAddress beaconMac = null)
        {
            // The name source is chosen in order: the beacon MAC, then the MAC of a VCP address,
            // then the unique chip id. With a null chip and no beacon, the name is just
            // RifLogger_{portName}.
            var source = beaconMac?.ToString()
                ?? (chip?.Address is VcpNetworkAddress vcp ? vcp.Mac.ToString() : chip?.UniqueChipId?.ToString());
            var name = string.IsNullOrEmpty(source) ? $"RifLogger_{portName}" : $"RifLogger_{portName}_{source}";
            // Characters the file system rejects are replaced with '_', because the MAC or chip id
            // text may contain some of them.
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(ValUESettings.RifLoggerDirectory, $"{name}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.rif");
        }

        #region ITask

        object ITask.Owner => Port;

        string ITask.Name => "RIF Logger";

        /// <summary>
        /// Beacon listening is reported as a background service, and a file capture as a user task.
        /// </summary>
        bool ITask.IsService => Mode == RifLoggerMode.LoggerBeaconMode;

        bool ITask.IsEnabled => IsSupported;

        bool ITask.IsRunning => IsRunning;

        byte? ITask.Progress => null;

        string ITask.ProgressDetails => null;

        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop() => Cancel();

        #endregion
    }
}
