using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tools.Scripting;
using ValUE.Common.Logging;
using ValUE.Common.Settings;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// Runs a custom monitoring session: one agent per chip reads the chip's targets every
    /// sampling interval until the duration has passed (once for a snapshot) or Stop; each round's
    /// frames go to SamplesReceived and, unless paused, to the log. The session's metadata and
    /// comments are kept beside the log.
    /// </summary>
    public class CustomMonitor
    {
        private readonly ScriptCompilerBase _compiler;
        private CustomMonitorSession _session;
        private CustomMonitorScriptManager _scripts;
        private List<CustomMonitorAgent> _agents = new List<CustomMonitorAgent>();
        private CancellationTokenSource _cancellation;
        private volatile CustomMonitorState _state = CustomMonitorState.IDLE;

        public CustomMonitor(ScriptCompilerBase compiler)
        {
            _compiler = compiler;
        }

        public event Action Started;
        public event Action Paused;
        public event Action Finished;
        public event Action<IEnumerable<CustomMonitorSample>> SamplesReceived;

        public bool IsRunning => _state == CustomMonitorState.RUNNING;

        public bool IsPaused => _state == CustomMonitorState.PAUSED;

        /// <summary>
        /// Compiles the session's script and makes one agent per chip.
        /// </summary>
        public void Configure(CustomMonitorSession session)
        {
            _session = session;
            _scripts = new CustomMonitorScriptManager(session.ScriptInfo, _compiler);
            _agents = session.ChipSessions.Select(x => new CustomMonitorAgent(x.Chip, _scripts, session)).ToList();
        }

        /// <summary>
        /// Starts the configured session in the background, or resumes it when paused.
        /// </summary>
        public void StartAsync(CustomMonitorSession session)
        {
            if (IsPaused && session == _session)
            {
                _state = CustomMonitorState.RUNNING;
                Started?.Invoke();
                return;
            }
            if (IsRunning)
                return;
            if (session != _session)
                Configure(session);

            _cancellation = new CancellationTokenSource();
            _state = CustomMonitorState.RUNNING;
            var cancellation = _cancellation;
            Task.Run(() => Run(session, cancellation));
            Started?.Invoke();
        }

        /// <summary>
        /// Targets are not read while paused; the chart gets empty frames and the log nothing.
        /// </summary>
        public void Pause()
        {
            if (IsRunning)
            {
                _state = CustomMonitorState.PAUSED;
                Paused?.Invoke();
            }
        }

        public void Stop() => _cancellation?.Cancel();

        /// <summary>
        /// Signals a threshold alert when sounds are enabled.
        /// </summary>
        public void Beep()
        {
            if (ValUESettings.SoundsEnabled)
                Console.Beep();
        }

        /// <summary>
        /// Stop ends the sampling loop; the agents have their own cancellation, so that they are
        /// always ended with their stop command rather than left waiting for one.
        /// </summary>
        private void Run(CustomMonitorSession session, CancellationTokenSource cancellation)
        {
            var token = cancellation.Token;
            var agentsCancellation = new CancellationTokenSource();
            var end = DateTime.Now.AddMinutes(session.Duration);
            var handlers = session.ChipSessions.SelectMany(x => x.DefaultHandlers).GroupBy(x => (x.Type, x.Name)).Select(x => x.First()).ToList();
            var logFolder = Path.GetDirectoryName(session.LogFile);
            try
            {
                for (var i = 0; i < _agents.Count; i++)
                {
                    _agents[i].SetupCancelSource(agentsCancellation);
                    _agents[i].Run(session.ChipSessions[i].Targets);
                }
                if (session.Metadata != null)
                    CustomMonitorMetadataManager.SaveMetadata(logFolder, session.Metadata);
                RunHandlers(handlers, CustomMonitorHandlerType.Monitoring_Start);

                using (var log = new CustomMonitorLogWriter(session))
                {
                    var stopwatch = new Stopwatch();
                    while (!token.IsCancellationRequested)
                    {
                        stopwatch.Restart();
                        var paused = IsPaused;
                        var timestamp = DateTime.Now;
                        RunHandlers(handlers, CustomMonitorHandlerType.Monitoring_SamplingStart);
                        _agents.ForEach(x => x.StartCaptureFrame(paused));
                        var frames = _agents.Select(x => x.GetFrameIfReady()).Where(x => x != null).ToList();
                        RunHandlers(handlers, CustomMonitorHandlerType.Monitoring_SamplingEnd);
                        if (!paused)
                            log.Write(timestamp, frames);
                        SamplesReceived?.Invoke(frames);

                        if (session.IsSnapshot || DateTime.Now >= end)
                            break;
                        var wait = session.SamplingIntervalMS - (int)stopwatch.ElapsedMilliseconds;
                        if (wait > 0)
                            token.WaitHandle.WaitOne(wait);
                    }
                }
                RunHandlers(handlers, CustomMonitorHandlerType.Monitoring_End);
            }
            catch (Exception ex)
            {
                Logs.Default.Error("Custom monitoring failed.", ex);
            }
            finally
            {
                _agents.ForEach(x => x.Stop());
                agentsCancellation.Cancel();
                if (session.Comments?.Any() == true)
                    CustomMonitorUserCommentsManager.SaveComments(logFolder, session.Comments);
                _state = CustomMonitorState.IDLE;
                Finished?.Invoke();
            }
        }

        /// <summary>
        /// A failing handler is logged; the run goes on.
        /// </summary>
        private void RunHandlers(IEnumerable<CustomMonitorHandlerInfo> handlers, CustomMonitorHandlerType type)
        {
            foreach (var handler in handlers.Where(x => x.Type == type))
            {
                try
                {
                    _scripts.RunHandler(handler);
                }
                catch (Exception ex)
                {
                    Logs.Default.Warn($"Custom monitoring handler '{handler.Name}' failed.", ex);
                }
            }
        }
    }
}
