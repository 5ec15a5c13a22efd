/*
 * Samples a chip's link state once per cycle and raises each sample to listeners. It runs either
 * on a background task through Start, or synchronously through Run and RunOneCycle. Run creates a
 * LinkMonitorSession and initializes the target with it, then loops. In each pass the session
 * checks for cancellation and times the cycle, the target produces a sample, and the session
 * sleeps out the rest of the interval. The loop stops once a sample's timestamp reaches the
 * session end time. A ThreadSafeGuard turns Start into a no-op while a run is active, and Cancel
 * signals the current session's token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Common.Logging;

namespace ValUE.Business.LinkMonitoring
{
    public class LinkMonitor : ITask
    {
        private readonly Chip _chip;
        private readonly ILinkMonitorTarget _target;
        private LinkMonitorSession _session;

        public event Action<LinkMonitorSample> SampleReceived;
        public event Action MonitoringFinished;

        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();

        public LinkMonitor(Chip chip)
        {
            _chip = chip;
            // The target is created only for supported chip families and otherwise stays null, so
            // members that use _target expect IsSupported to be true.
            _target = IsSupported ? new AutomotiveLinkMonitorTarget(_chip) : null;
        }

        public bool IsSupported => _chip.Family.IsVa60xx();

        public bool IsEnabled
        {
            get
            {
                // Each check returns false early, so monitoring is enabled only when all of these
                // hold: a supported chip, the VCP protocol, HDBT enabled, firmware not waiting for
                // the host, and an HDBT partner present.
                if (!IsSupported)
                {
                    return false;
                }

                if (!_chip.Protocol.SupportsVcp() || !_chip.HdbtEnabled)
                {
                    return false;
                }

                if (IsSupported && ((Gen3FirmwareInfo)_chip.Firmware).IsWaitForHost)
                {
                    return false;
                }

                if (!_chip.HasHdbtPartner)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsRunning => _runningGuard.IsLocked;

        public IEnumerable<LinkMonitorPacketsCounter> Counters => _target.Counters;

        /// <summary>
        /// Reports failure as false instead of throwing; the exception is logged under the chip's
        /// port name.
        /// </summary>
        public bool ApplyConfiguration(LinkMonitorConfiguration config)
        {
            try
            {
                _target.ApplyConfiguration(config);
                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(_chip.PortName).Error($"Failed to apply configurations.", exc);
            }
            return false;
        }

        /// <summary>
        /// Monitors the chip's first port.
        /// </summary>
        public void Start() => Start(_chip.Ports.First().Id);

        public void Start(ushort portID)
        {
            // TryLock fails while a run holds the guard, so a second Start call returns without
            // doing anything.
            if (_runningGuard.TryLock())
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    this.LogStarted();
                    this.PublishStarted();
                    try
                    {
                        // With no minutes the end time is DateTime.MaxValue, so this loop ends
                        // only on cancellation or an exception. Cancellation arrives as
                        // OperationCanceledException thrown from StartCycle.
                        Run(portID);
                    }
                    catch (OperationCanceledException)
                    {
                        this.LogStopped();
                        return;
                    }
                    catch (Exception exc)
                    {
                        this.LogFailed(exc);
                        return;
                    }
                    this.LogCompleted();
                }).ContinueWith(task =>
                {
                    _runningGuard.Unlock();
                    OnMonitoringFinished();
                });
            }
        }

        /// <summary>
        /// Passing 0 minutes sets the end time to the moment the session is created. The first
        /// sample, timestamped later, therefore ends the loop after one cycle without sleeping.
        /// </summary>
        public void RunOneCycle(ushort portID) => Run(portID, 0);

        public LinkMonitorSession Run(ushort portID, uint? minutes = null)
        {
            // Each run replaces the session, so Cancel only reaches the most recent one.
            _session = new LinkMonitorSession(_chip, portID, minutes);
            _target.Init(_session);
            while (true)
            {
                _session.StartCycle();
                // LastSample is set before the end check, so the returned session holds the final
                // sample.
                var sample = _session.LastSample = GetSample();
                OnSampleReceived(sample);
                if (sample.Timestamp >= _session.EndTime)
                {
                    break;
                }

                // The end check comes first, so the last cycle returns without waiting out the
                // interval, and progress is reported only for cycles that continue.
                _session.EndCycle();
                (this as ITask).OnProgressChanged?.Invoke(this);
            }
            return _session;
        }

        /// <summary>
        /// The target's hooks wrap every read in this fixed order: before, read, after.
        /// </summary>
        private LinkMonitorSample GetSample()
        {
            _target.BeforeGetSample();
            var sample = _target.GetSample();
            _target.AfterGetSample();
            return sample;
        }

        public void Cancel()
        {
            // Does nothing unless the guard is locked, so runs started directly through Run or
            // RunOneCycle are not cancelled here.
            if (IsRunning)
            {
                _session?.Cancellation.Cancel();
            }
        }

        public void OnSampleReceived(LinkMonitorSample sample)
        {
            SampleReceived?.Invoke(sample);
        }

        private void OnMonitoringFinished()
        {
            MonitoringFinished?.Invoke();
            (this as ITask).OnProgressChanged?.Invoke(this);
            this.PublishFinished();
        }

        public object Owner => _chip;
        public string Name => "Link Mode";
        bool ITask.IsService => false;
        public byte? Progress => null;
        public string ProgressDetails => null;
        public Action<ITask> OnProgressChanged { get; set; }
        public void Stop() => Cancel();
    }

    /// <summary>
    /// Counter carrying a pending-reset flag that PushReset raises and PopReset clears. The base
    /// constructor receives a predicate that always returns true.
    /// </summary>
    public class LinkMonitorPacketsCounter : PacketsCounter
    {
        public bool PendReset { get; private set; }

        public LinkMonitorPacketsCounter(string name, PType[] types, Action resetAction)
            : base(name, types, resetAction, () => true)
        {
        }

        public void PushReset()
        {
            PendReset = true;
        }

        public void PopReset()
        {
            PendReset = false;
        }
    }
}
