/*
 * Drives one BIST generator on a chip as a non-service ITask, by way of a chip-family target that
 * the constructor picks. LoadConfig reads the settings from the target and recomputes utilization.
 * Start marks the config enabled, writes it to the hardware and launches a background poller. The
 * poller reads a sample about every half second, raises SampleRecieved, and ends once the hardware
 * reports BIST disabled. Stop only signals; the poller then disables the hardware itself. Config
 * is shared with the poller thread, which rewrites IsEnabled on every sample and clears it when
 * polling ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ValUE.Common;
using Privito.Abstractions;
using Privito.Common.Logging;
using Privito.Communication;
using Privito.Communication.Hif;
using static System.FormattableString;
using static ValUE.Common.Logging.Logs;

namespace ValUE.Business.Bist
{
    public class BistGenerator : ITask
    {
        object ITask.Owner => Chip;
        string ITask.Name => Name;
        bool ITask.IsService => false;
        bool ITask.IsEnabled => IsEnabled;
        bool ITask.IsRunning => IsRunning;
        byte? ITask.Progress => null;
        string ITask.ProgressDetails => null;
        /// <summary>
        /// Invoked after each poll that still reports BIST enabled.
        /// </summary>
        Action<ITask> ITask.OnProgressChanged { get; set; }
        void ITask.Stop() => Stop();

        /// <summary>
        /// Manual reset, so after Stop it stays set until the next Run resets it. Each poll until
        /// then disables the hardware again.
        /// </summary>
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private Task _task;
        private BistCalculations _calculations;
        private IBistGeneratorTarget _target;

        public event Action<BistGeneratorSample> SampleRecieved;
        public event Action Finished;

        public Chip Chip { get; }
        public byte? InstanceId { get; }
        public BistGeneratorConfig Config { get; private set; }
        /// <summary>
        /// Created from the active transport on first use and reused after that.
        /// </summary>
        public HifApi Api => _api ?? (_api = new HifApi(Chip.ActiveTransport));
        private HifApi _api;
        public BistGenerator(Chip chip, byte? instanceId)
        {
            Chip = chip;
            InstanceId = instanceId;

            _calculations = new BistCalculations(chip);
            Config = BistGeneratorConfig.Empty;
            // Unsupported families throw here, so construction fails for them.
            _target = CreateTarget();
        }

        public bool IsSupported() => IsSupported(Chip);

        /// <summary>
        /// True only if this chip supports BIST, uses VCP with HDBT enabled, is not waiting for the
        /// host, and has an HDBT partner that also supports BIST.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!IsSupported()) return false;
                if (!Chip.Protocol.SupportsVcp() || !Chip.HdbtEnabled) { return false; }
                if (Chip.Firmware.IsWaitForHost) { return false; }

                var partner = Chip.HdbtPartner;
                if (partner == null || !IsSupported(partner)) return false;

                return true;
            }
        }

        /// <summary>
        /// Mirrors Config.IsEnabled, which the poller updates, so this can lag the hardware by up
        /// to one poll.
        /// </summary>
        public bool IsRunning => Config?.IsEnabled ?? false;
        public string Name => Invariant($"BIST Generator {InstanceId}").Trim();

        public bool LoadConfig()
        {
            try
            {
                Config = _target.LoadConfig();

                // The utilization comes from the values just loaded rather than from the hardware.
                CalculateBistUtilization();
                return true;
            }
            catch (Exception ex)
            {
                Get(Api.PortName).Warn($"Failed To load {Name} config.", ex);
                // On failure Config becomes the shared Empty instance.
                Config = BistGeneratorConfig.Empty;
                return false;
            }
        }

        public bool ApplyConfig(BistGeneratorConfig config)
        {
            var success = _target.ApplyConfig(config);
            // Config is kept only when the target accepts the write. A target may still change the
            // IsEnabled of the object passed in.
            if (success) { Config = config; }

            return success;
        }

        public void Start()
        {
            try
            {
                // The flag is set first so the target writes enabled = true. The result of
                // ApplyConfig is not checked, so Run starts either way and ends at the first
                // sample if the hardware stays disabled.
                Config.IsEnabled = true;
                ApplyConfig(Config);
                Run();

                if (Config.Mode == BistGeneratorMode.SingleBurst)
                {
                    Get(Chip.PortName).Info(format => format("Device {0}: {1} started in Single Burst Mode ({2} packets).", Chip.FullName, Name, Config.NumberOfPackets));
                }
                else
                {
                    Get(Chip.PortName).Info(format => format("Device {0}: {1} started in Continuous Mode.", Chip.FullName, Name));
                }

            }
            catch (Exception ex)
            {
                Get(Api.PortName).Warn($"Device {Chip.FullName}: Failed to start {Name}.", ex);

                Config.IsEnabled = false;
            }
        }

        public void Run()
        {
            // A second poller is never started while one is running. A task that is still only
            // scheduled is also caught by this check.
            if (_task != null && !_task.IsCompleted) return;

            // Without this reset, a Stop left over from an earlier run would disable the generator
            // on the first poll.
            _stopEvent.Reset();
            _task = Task.Run(() =>
            {
                this.PublishStarted();

                while (true)
                {
                    try
                    {
                        // The 10 ms wait is also a short delay. After a stop request a sample is
                        // still read, so the loop ends through the disabled-sample check below.
                        if (_stopEvent.WaitOne(10)) { Get(Chip.PortName).Info($"Device {Chip.FullName}: {Name} stopping..."); _target.ApplyEnabled(false); }

                        var sample = _target.GetSample();
                        Config.IsEnabled = sample.BistEnabled;

                        SampleRecieved?.Invoke(sample);
                        // The sample is published before breaking, so listeners see the final
                        // disabled state.
                        if (!sample.BistEnabled) break;

                        (this as ITask).OnProgressChanged?.Invoke(this);
                    }
                    catch (Exception ex)
                    {
                        Get(Chip.PortName).Warn($"Device {Chip.FullName} {Name}:", ex);
                        // Any error while polling ends the loop rather than retrying.
                        break;
                    }

                    Thread.Sleep(500);
                }
            }).ContinueWith(task =>
            {
                // ContinueWith with no options runs after a normal exit and after a faulted task
                // alike, so Finished is always raised.
                Config.IsEnabled = false;

                Get(Chip.PortName).Info($"Device {Chip.FullName}: {Name} stopped");
                Finished?.Invoke();

                this.PublishFinished();
            });
        }

        /// <summary>
        /// Returns at once; the poller reacts within one poll.
        /// </summary>
        public void Stop() => _stopEvent.Set();

        public void CalculateBistUtilization()
        {
            try
            {
                // Failures are logged and leave the old Utilization in place.
                Config.Utilization = _calculations.CalculateUtilization(
                    Config.BistPam,
                    Config.LinkPam,
                    Config.PacketDelay,
                    Config.SystemClock,
                    Config.PacketLength,
                    Config.SymbolRate);
            }
            catch (Exception ex)
            {
                Default.Warn("Failed to calculate BIST utilization.", ex);
            }
        }

        public void CalculatePacketDelay()
        {
            try
            {
                // The double result is cast to ushort.
                Config.PacketDelay = (ushort)_calculations.CalculatePacketDelay(
                    Config.BistPam,
                    Config.LinkPam,
                    Config.SystemClock,
                    Config.SymbolRate,
                    Config.PacketLength,
                    Config.Utilization);
            }
            catch (Exception ex)
            {
                Default.Warn("Failed to calculate BIST packet delay.", ex);
            }
        }
        private IBistGeneratorTarget CreateTarget()
        {
            // Vs3500 maps to the Vs3k target and Va60xx families to the Va6k target. Vs6320 needs
            // an instance id to address one generator. Any other family throws.
            if (Chip.Family == ChipFamily.Vs3500)
            {
                return new Vs3kBistGeneratorTarget(Chip);
            }
            else if (Chip.Family == ChipFamily.Vs6320)
            {
                if (!(InstanceId is byte)) throw new Exception($"Instance id is expected for {Chip.Family} BIST Generator target.");
                return new Vs6320BistGeneratorTarget(Chip, InstanceId.Value);
            }
            else if (Chip.Family.IsVa60xx())
            {
                return new Va6kBistGeneratorTarget(Chip);
            }
            else throw new Exception($"Can not create BIST Generator target for family {Chip.Family}.");
        }
        public static bool IsSupported(Chip chip) => chip.Family.SupportsBist();
    }
}
