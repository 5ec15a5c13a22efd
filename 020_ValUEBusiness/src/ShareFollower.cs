/*
 * Runs a time-limited sharing session for one local port and reports itself as a task. Start asks
 * the configured share service for a new session, wraps it in a follower service and arms a
 * one-shot timer for the configured number of minutes; Stop, called directly or by the timer,
 * tears both down. Every start and stop invokes the progress callback and publishes a started or
 * stopped event for the port.
 */
using System;

using Privito.Common;
using Privito.Communication;
using Privito.Discovering;
using Privito.Communication.Sharing;
using ValUE.Common.Logging;
using ValUE.Common.Settings;

namespace ValUE.Business
{
    public class ShareFollower : ITask
    {
        private ShareFollowerService _service;
        private System.Timers.Timer _timer;

        public Port Port { get; }

        public ShareFollower(Port port)
        {
            Port = port;
        }

        public bool IsRunning => _service != null;
        public ShareUri Uri => _service?.Uri;

        public void Start()
        {
            try
            {
                Logs.Get(Port.Name).Info($"Starting sharing session...");

                var address = new ShareAddress(ValUESettings.ShareServiceAddress);
                var client = ShareClients.GetClient(address);
                var id = client.StartSession();
                var uri = address.ToShareUri(id, Port.Name);
                var duration = ValUESettings.SharingDuration;

                // Assigned only after the client calls succeed, so IsRunning stays false if the
                // service cannot be reached; the catch below logs the error and does not rethrow.
                _service = new ShareFollowerService(uri, client);

                // Minutes to milliseconds, for example 30 gives 1,800,000; AutoReset false makes
                // the timer fire once.
                _timer = new System.Timers.Timer(duration * 60 * 1000) { AutoReset = false };
                _timer.Elapsed += Duration_Elapsed;
                _timer.Start();
                Logs.Get(Port.Name).Info($"Sharing session started {uri} (duration {duration} min).");
                (this as ITask).OnProgressChanged?.Invoke(this);

                Privito.Common.PubSubEvents.EventAggregator.Publish(new ShareFollowerStartedEvent(Port));
            }
            catch (Exception e)
            {
                Logs.Get(Port.Name).Error($"Failed to start sharing session.", e);
            }
        }

        public void Stop()
        {
            Stop(false);
        }

        /// <summary>
        /// Null checks let this run when nothing is running; it still logs, calls back and
        /// publishes the stopped event.
        /// </summary>
        private void Stop(bool elapsed)
        {
            _timer?.Stop();
            _timer = null;
            _service?.Stop();
            _service = null;
            Logs.Get(Port.Name).Info(elapsed ? $"Sharing session elapsed." : $"Sharing session stopped.");
            (this as ITask).OnProgressChanged?.Invoke(this);

            Privito.Common.PubSubEvents.EventAggregator.Publish(new ShareFollowerStoppedEvent(Port));
        }

        /// <summary>
        /// Raised on a thread-pool thread, so the stop, callback and event happen off the caller's
        /// thread.
        /// </summary>
        private void Duration_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Stop(true);
        }

        public static bool IsSupported(Port port)
        {
            // Only ports with an UDP protocol support the sharing functionality
            if (port.Type.IsAPhyApp()) return false;

            // Do not support ACMP over Terminal
            // E.g. terminal of VA7000 sharing that is connected to VA41xx
            if (port.IsAcmpOverTerminal) return false;

            // Past the two exclusions, only local ports are supported.
            return port.IsLocal ? true : false;
        }

        #region ITask
        object ITask.Owner => Port;
        string ITask.Name => "Sharing Session";
        bool ITask.IsService => false;
        bool ITask.IsEnabled => true;
        bool ITask.IsRunning => IsRunning;
        /// <summary>
        /// A null progress means the task reports no percentage.
        /// </summary>
        byte? ITask.Progress => null;
        string ITask.ProgressDetails => null;
        Action<ITask> ITask.OnProgressChanged { get; set; }
        void ITask.Stop() => Stop();
        #endregion
    }
}
