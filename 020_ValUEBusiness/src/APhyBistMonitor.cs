using System;
using System.Threading;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common.Threading;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// A-PHY BIST over one direction of a link: the generator of one end and the analyzer of the
    /// other. While running, the counters of both are read once a second and announced with
    /// APhyBistDataRecieved.
    /// </summary>
    public class APhyBistMonitor : ITask
    {
        private const int ReadInterval = 1000;

        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
        private CancellationTokenSource _cancellation;

        public APhyBistMonitor(APhyBistTx bistTx, APhyBistRx bistRx)
        {
            BistTx = bistTx ?? throw new ArgumentNullException(nameof(bistTx));
            BistRx = bistRx ?? throw new ArgumentNullException(nameof(bistRx));
        }

        public APhyBistTx BistTx { get; }

        public APhyBistRx BistRx { get; }

        /// <summary>
        /// The generator is on the A-PHY transmitter (serializer) side.
        /// </summary>
        public bool IsDownLink => BistTx.Port.Chip.Family == ChipFamily.APhyTx;

        public bool IsUpLink => !IsDownLink;

        public bool IsRunning => _runningGuard.IsLocked;

        public bool Contains(APhyBist bist) => bist == BistTx || bist == BistRx;

        /// <summary>
        /// Applies both configurations, resets the counters, enables the analyzer then the
        /// generator and reads the counters until Stop. A second start while running is ignored.
        /// </summary>
        public Task StartAsync(APhyBistConfiguration txConfig, APhyBistConfiguration rxConfig)
        {
            if (!_runningGuard.TryLock())
                return Task.CompletedTask;

            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            return Task.Run(() =>
            {
                this.LogStarted();
                this.PublishStarted();
                try
                {
                    BistRx.ApplyConfig(rxConfig);
                    BistTx.ApplyConfig(txConfig);
                    BistRx.ResetCounters();
                    BistTx.ResetCounters();
                    BistRx.Enable();
                    BistTx.Enable();

                    while (!token.IsCancellationRequested)
                    {
                        BistTx.ReadCounters();
                        BistRx.ReadCounters();
                        PubSubEvents.EventAggregator.Publish(new APhyBistDataRecieved(BistTx));
                        PubSubEvents.EventAggregator.Publish(new APhyBistDataRecieved(BistRx));
                        ((ITask)this).OnProgressChanged?.Invoke(this);
                        token.WaitHandle.WaitOne(ReadInterval);
                    }
                    this.LogStopped();
                }
                catch (Exception ex)
                {
                    this.LogFailed(ex);
                }
                finally
                {
                    try
                    {
                        BistTx.Stop();
                        BistRx.Stop();
                    }
                    catch (Exception ex)
                    {
                        this.LogFailed(ex);
                    }
                    _runningGuard.Unlock();
                    this.PublishFinished();
                }
            });
        }

        public void Stop()
        {
            _cancellation?.Cancel();
        }

        #region ITask

        object ITask.Owner => BistTx.Port.Chip;

        string ITask.Name => IsDownLink ? "A-PHY BIST (downlink)" : "A-PHY BIST (uplink)";

        bool ITask.IsService => false;

        bool ITask.IsEnabled => true;

        bool ITask.IsRunning => IsRunning;

        byte? ITask.Progress => null;

        string ITask.ProgressDetails => null;

        Action<ITask> ITask.OnProgressChanged { get; set; }

        #endregion
    }
}
