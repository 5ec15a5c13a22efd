/*
 * Samples a chip's built-in self-test counters in a background loop and passes each sample to
 * subscribers. The constructor picks a family-specific target that reads and resets the counters
 * and holds the enable config. Start runs Run on a pool thread under a guard, then releases the
 * guard and raises MonitoringFinished. Each cycle reads a sample, copies it into the named
 * counters, performs requested resets, publishes the sample and waits out the interval. Cancel
 * disables the self-test and trips the session's token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Communication.Hif;
using ValUE.Common.Logging;

namespace ValUE.Business.Bist
{
    /// <summary>
    /// Provides a Bist Analyzer that periodically samples the chip's
    /// built-in self-test counters (transmitted, received and lost packets, resets).
    /// </summary>
    public class BistAnalyzer : ITask
    {
        #region Event Handlers
        /// <summary>
        /// Occurs when data is received.
        /// </summary>
        public event Action<BistAnalyzerSample> SampleReceived;

        /// <summary>
        /// Occurs when finished monitoring
        /// </summary>
        public event Action MonitoringFinished;

        #endregion

        #region Fields
        #region Private fields

        /// <summary>
        /// TryLock in Start makes a second Start during a run do nothing, and IsRunning reads this
        /// lock state.
        /// </summary>
        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
        private IBistAnalyzerTarget _target;
        /// <summary>
        /// Set only while Run is looping; Cancel copies it to a local first because Run sets it
        /// back to null when it ends.
        /// </summary>
        private BistAnalyzerSession _session;

        #endregion
        #endregion

        public Chip Chip { get; }

        public byte? InstanceId { get; }

        /// <summary>
        /// Throws from CreateTarget when the chip family has no target, or when a Vs6xxx chip comes
        /// with no instance id.
        /// </summary>
        public BistAnalyzer(Chip chip, byte? instanceId)
        {
            Chip = chip;
            InstanceId = instanceId;
            _target = CreateTarget();
        }

        public bool IsSupported() => IsSupported(Chip);

        /// <summary>
        /// True only when the chip supports BIST and VCP, HDBT is enabled, firmware is not waiting
        /// for the host, and an HDBT partner exists that also supports BIST.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!IsSupported()) return false;
                if (!Chip.Protocol.SupportsVcp() || !Chip.HdbtEnabled) return false;
                if (Chip.Firmware.IsWaitForHost) return false;

                Chip hdbtPartner = Chip.HdbtPartner;
                if (hdbtPartner == null || !IsSupported(hdbtPartner)) return false;

                return true;
            }
        }

        public bool IsRunning => _runningGuard.IsLocked;

        public BistAnalyzerConfig Config => _target.Config;
        public IEnumerable<BistCounter> Counters => _target.Counters;

        /// <summary>
        /// Returns false instead of throwing; the failure is logged as an error under the chip's
        /// port name, while ApplyConfig logs its failures as warnings.
        /// </summary>
        public bool LoadConfig()
        {
            try
            {
                _target.LoadConfig();
                return true;
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.PortName).Error("Failed to load BIST Analyzer config.", ex);
            }

            return false;
        }

        public bool ApplyConfig(BistAnalyzerConfig config)
        {
            try
            {
                _target.ApplyConfig(config);
                return true;
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.PortName).Warn("Failed to apply BIST Analyzer config.", ex);
            }

            return false;
        }

        public void Start()
        {
            if (_runningGuard.TryLock())
            {
                Task.Run(() =>
                {
                    this.LogStarted();
                    this.PublishStarted();

                    try
                    {
                        // Cancellation arrives as OperationCanceledException from the session's
                        // StartCycle and is logged as a stop, not a failure.
                        Run();
                    }
                    catch (OperationCanceledException)
                    {
                        this.LogStopped();
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.LogFailed(ex);
                        return;
                    }

                    this.LogCompleted();
                }).ContinueWith(task =>
                {
                    // The continuation runs whether Run completed, was cancelled or failed, so the
                    // guard is released before MonitoringFinished is raised.
                    _runningGuard.Unlock();

                    OnMonitoringFinished();
                    this.PublishFinished();
                });
            }
        }

        /// <summary>
        /// With once set, exactly one cycle runs; otherwise the loop ends only through an
        /// exception, such as the cancellation thrown by StartCycle.
        /// </summary>
        public void Run(bool once = false)
        {
            _session = new BistAnalyzerSession();

            try
            {
                do
                {
                    _session.StartCycle();
                    BistAnalyzerSample sample = GetSample();
                    // Counters are copied before resets, so a counter reset in this cycle ends
                    // with Value 0, or null on failure, while the published sample keeps the
                    // values read before the reset.
                    UpdateCounters(sample);
                    ResetCounters();
                    OnSampleReceived(sample);
                    _session.EndCycle();

                    // Notify progress handler
                    ((ITask)this).OnProgressChanged?.Invoke(this);
                } while (!once);
            }
            finally
            {
                _session = null;
            }
        }

        public BistAnalyzerSample GetSample() => _target.GetSample();

        /// <summary>
        /// Matches each counter to a sample property by dropping spaces and ignoring case, e.g. "TX
        /// Number of Resets" becomes "txnumberofresets" and matches TXNumberOfResets; a counter
        /// with no match throws and ends the run.
        /// </summary>
        private void UpdateCounters(BistAnalyzerSample sample)
        {
            System.Reflection.PropertyInfo[] props = sample.GetType().GetProperties();

            foreach (BistCounter counter in Counters)
            {
                var prop = props.FirstOrDefault(x => counter.Name.Replace(" ", "").ToLower() == x.Name.ToLower());
                if (prop == null) throw new Exception($"Could not find corresponding property for counter \"{counter.Name}\".");

                counter.Value = (ulong?)prop.GetValue(sample, null);
            }
        }

        /// <summary>
        /// Only counters with a reset requested through PushReset since the last pass are reset,
        /// and PopReset clears each request so it runs once.
        /// </summary>
        public void ResetCounters()
        {
            var api = new HifApi(Chip.ActiveTransport);

            foreach (var counter in Counters)
            {
                if (counter.PopReset())
                {
                    counter.Reset(api);
                }
            }
        }

        /// <summary>
        /// Does nothing unless a background run is active; the default config has IsEnabled false,
        /// so the self-test is disabled before the loop stops at its next StartCycle.
        /// </summary>
        public void Cancel()
        {
            BistAnalyzerSession session = _session;
            if (IsRunning && session != null)
            {
                ApplyConfig(new BistAnalyzerConfig());
                session.Cancellation.Cancel();
            }
        }

        private IBistAnalyzerTarget CreateTarget()
        {
            if (Chip.Family == ChipFamily.Vs3xxx) return new Vs3kBistAnalyzerTarget(Chip);
            if (Chip.Family == ChipFamily.Vs6xxx)
            {
                if (!InstanceId.HasValue) throw new Exception($"Instance id is expected for {Chip.Family} BIST Analyzer target.");

                return new Vs6320BistAnalyzerTarget(Chip, InstanceId.Value);
            }

            if (Chip.Family.IsVa60xx()) return new Va60xxBistAnalyzerTarget(Chip);

            throw new Exception($"Can not create BIST Analyzer target for family: {Chip.Family}.");
        }

        public void OnSampleReceived(BistAnalyzerSample sample) => SampleReceived?.Invoke(sample);

        private void OnMonitoringFinished()
        {
            MonitoringFinished?.Invoke();
            ((ITask)this).OnProgressChanged?.Invoke(this);
        }

        public static bool IsSupported(Chip chip) => chip.Family.SupportsBist();

        #region ITask implementation

        object ITask.Owner => Chip;
        /// <summary>
        /// With no instance id the interpolation leaves a trailing space that Trim removes, giving
        /// "BIST Analyzer"; with id 2 it gives "BIST Analyzer 2".
        /// </summary>
        string ITask.Name => $"BIST Analyzer {InstanceId}".Trim();
        bool ITask.IsService => false;
        bool ITask.IsEnabled => IsEnabled;
        bool ITask.IsRunning => IsRunning;
        byte? ITask.Progress => null;
        string ITask.ProgressDetails => null;
        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop() => Cancel();

        #endregion
    }
}
