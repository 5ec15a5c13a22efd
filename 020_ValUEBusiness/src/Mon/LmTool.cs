/*
 * Runs a timed monitoring loop on one chip in the background and exposes it as an ITask. Start
 * takes a guard and hands the work to a thread-pool task that calls Run. Run builds a session for
 * timing and cancellation, a target that reads samples, and an optional CSV logger, then takes one
 * sample per interval until a sample's timestamp reaches the session end time. Each sample is
 * raised through SampleReceived and then logged. Cancel reaches the loop only through the
 * session's token, and the continuation after Run releases the guard and raises
 * MonitoringFinished.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common.Diagnostics;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Discovering;

namespace ValUE.Business.Mon
{
    public class LmTool : ITask
    {
        protected Chip _chip;
        private LmToolSession _session;
        private LmToolTarget _target;
        private LmToolLogger _logger;
        /// <summary>
        /// Held from Start until the continuation after Run finishes; IsRunning reads it, and a
        /// second Start while it is held does nothing.
        /// </summary>
        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();

        public static string AyalonTxMonFileName => @"GEN1_Tx_registers.mon";
        public static string AyalonRxMonFileName => @"GEN1_Rx_registers.mon";
        public static string DanRxMonFileName => @"VS2K_Rx_registers.mon";
        public static string DanTxMonFileName => @"VS2K_Tx_registers.mon";
        public static string VS3KMonFileName => @"VS3K_registers.mon";
        public static string WrongConfigFile => "Wrong configuration file.";
        public static string LMToolFileInvalid => "LM Tool .mon file \"{0}\" is invalid.";
        public static string LMToolFileMissing => "LM Tool .mon file \"{0}\" is missing.";
        public static string LMToolFileDuplicateDefinitions => "LMTool cannot be started. LMTool .mon file \"{0}\" contains duplicate definitions.";

        public LmTool(Chip chip)
        {
            _chip = chip;
        }

        public bool IsRunning => _runningGuard.IsLocked;

        public long WrittenBytes => _logger?.WrittenBytes ?? 0;

        public event Action<LmToolSample> SampleReceived;

        public event Action MonitoringFinished;

        public void Start(int duration, int interval, List<MonParameterDefinition> definitions, string filename)
        {
            // When TryLock fails, the call returns without starting anything and without telling
            // the caller that a run is already active.
            if (_runningGuard.TryLock())
                Task.Run(() =>
                {
                    (this as ITask).LogStarted();
                    (this as ITask).PublishStarted();
                    // Cancellation arrives here as OperationCanceledException from StartCycle and
                    // is logged as a stop, not a failure; every other exception is logged as a
                    // failure, so nothing propagates to the continuation.
                    try
                    {
                        Run(duration, interval, definitions, filename);
                    }
                    catch (OperationCanceledException)
                    {
                        (this as ITask).LogStopped();
                        return;
                    }
                    catch (Exception ex)
                    {
                        (this as ITask).LogFailed(ex);
                        return;
                    }
                    (this as ITask).LogCompleted();
                }).ContinueWith(task =>
                {
                    // Runs after the task whatever its outcome, so the guard is released and
                    // MonitoringFinished is raised after a cancel or an error too.
                    _runningGuard.Unlock();
                    OnMonitoringFinished();
                });
        }

        public void Run(int duration, int interval, List<MonParameterDefinition> definitions, string filename)
        {
            _session = new LmToolSession(_chip, duration, interval, definitions, filename);
            _target = new LmToolTarget(_chip, _session);
            try
            {
                // A null filename runs the loop without writing a file, which is why every logger
                // call below is null-conditional.
                _logger = _session.Filename != null ? new LmToolLogger(_session.Filename) : null;
                _logger?.WriteHeader(_target.Names);
                while (true)
                {
                    _session.StartCycle();
                    var sample = _target.GetSample();
                    OnSampleReceived(sample);
                    _logger?.Log(sample);
                    // The sample that reaches EndTime is still raised and logged before the loop
                    // stops, so the last row is the first one taken at or after EndTime.
                    if (sample.Timestamp >= _session.EndTime)
                        break;
                    _session.EndCycle();
                    (this as ITask).OnProgressChanged?.Invoke(this);
                }
            }
            finally
            {
                // Clearing the fields turns a later Cancel into a no-op and sets WrittenBytes back
                // to 0 once the logger is gone.
                _session = null;
                _target = null;
                _logger?.Dispose();
                _logger = null;
            }
        }

        public void Cancel()
        {
            // Only signals the token; the loop checks it at the start of its next cycle, so a
            // sample read or sleep already under way finishes first.
            _session?.Cancellation?.Cancel();
        }

        private void OnSampleReceived(LmToolSample sample)
        {
            SampleReceived?.Invoke(sample);
        }

        private void OnMonitoringFinished()
        {
            MonitoringFinished?.Invoke();
            (this as ITask).OnProgressChanged?.Invoke(this);
            (this as ITask).PublishFinished();
        }

        public static bool IsEnabled(Chip chip)
        {
            if (!chip.DataMonitor.IsSupported || !chip.DataMonitor.IsEnabled)
                return false;
            // Ayalon chips are enabled except when reached over local I2C while remote; Dan chips
            // also need firmware support plus VCP or the mixed HIF1/I2C case; PrivitoIC3 needs
            // only the protocol check; any other family is disabled.
            if (chip.Family == ChipFamily.Ayalon)
                return !(chip.Protocol == ProtocolType.LocalI2c && chip.IsRemote);
            if (chip.Family == ChipFamily.Dan)
                return chip.Firmware.SupportsLMTool() && (chip.Protocol.SupportsVcp() || chip.IsMixedHif1I2c());
            if (chip.Family == ChipFamily.PrivitoIC3)
                return chip.Protocol.SupportsVcp() || chip.IsMixedHif1I2c();
            return false;
        }

        object ITask.Owner => _chip;

        string ITask.Name => "LM Tool";

        bool ITask.IsService => false;

        bool ITask.IsEnabled => IsEnabled(_chip);

        bool ITask.IsRunning => IsRunning;

        byte? ITask.Progress => null;

        string ITask.ProgressDetails => null;

        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop()
        {
            Cancel();
        }

        public static string GenerateLogFilename(Chip chip, string toolVersion)
        {
            int subsystemId = 0;
            // Only a VCP network address carries a subsystem id; any other address keeps 0, which
            // is printed as "0000".
            if (chip.Address as VcpNetworkAddress is VcpNetworkAddress address)
            {
                subsystemId = address.SubsystemId;
            }
            string chipSite = chip.Family.HasSides() ? chip.Side.ToString() : String.Empty;
            // For PrivitoIC3 chips that have a gender, its display name replaces the side.
            if (chip.Family == ChipFamily.PrivitoIC3 && chip.Gender != ChipGender.None)
                chipSite = chip.Gender.GetDisplayName();
            string local = chip.IsLocal ? "(L)" : "(R)";
            string usbMode = chip.UsbMode != UsbMode.None ? $"_{chip.UsbMode.GetFullName()}" : String.Empty;
            string dateTime = $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
            string firmware = $"Fw{chip.Firmware.Version.Major:D2}{chip.Firmware.Version.Minor:D2}{chip.Firmware.Version.Patch:D2}";

            // Hex and two-digit padding fix the field widths: subsystem 0x1A gives "001A" and
            // firmware 1.2.3 gives "Fw010203".
            return $"LMTool_{subsystemId:X4}_{chipSite}{local}{usbMode}_{dateTime}_{toolVersion}_{firmware}.csv";
        }       
    }
}
