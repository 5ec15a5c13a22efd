/*
 * Runs a background worker per chip that captures monitoring frames on demand. Run starts a task
 * that blocks on a command event, StartCaptureFrame posts a command, and GetFrameIfReady waits for
 * the ready event and returns ActiveDataFrame. Each frame reads every target through a script
 * reader or through the transport API chosen in the constructor. Raw bytes are cached per frame so
 * targets sharing an address are read once, then decoded in big-endian 4-byte words, masked, and
 * passed through a converter script or formula. After an unpaused frame, configured clear data is
 * written back once per unique key. SetupCancelSource must be called before Stop and
 * GetFrameIfReady, which use the source without a null check.
 */
using Privito.Common.Logging;
using Privito.Communication;
using Privito.Communication.APhyApp;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Privito.Helpers;
using System.Linq;
using Privito.Common;
using Privito.Common.Bytes;
using ValUE.Common.Logging;

using Tools.Scripting;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorAgent
    {
        /// <summary>
        /// Only one command is held at a time in _command, so a command posted before the worker
        /// reads the previous one replaces it.
        /// </summary>
        enum CollectorCommand
        {
            GET_DATA_FRAME,
            GET_DATA_FRAME_IN_PAUSED_MODE,
            STOP_TASK
        }

        public Chip Chip { get; private set; }

        /// <summary>
        /// Raw bytes read during the current frame, keyed by address and params; flushed at the
        /// start of every GetDataFrame so values never carry over between frames.
        /// </summary>
        readonly CustomMonitorDataCache _dataCache = new CustomMonitorDataCache();
        /// <summary>
        /// Keys of targets whose clear data was written in the current ClearTargetsAsync pass, so
        /// duplicate targets are cleared once.
        /// </summary>
        readonly CustomMonitorClearCache _clearCache = new CustomMonitorClearCache();

        Task _task;
        /// <summary>
        /// _commandIsSet wakes the worker after Command is assigned, _dataIsReady tells
        /// GetFrameIfReady a frame is done, and _taskStarted lets Run block until the worker runs;
        /// being auto-reset, each Set releases one waiter and then clears.
        /// </summary>
        AutoResetEvent _commandIsSet;
        AutoResetEvent _dataIsReady;
        AutoResetEvent _taskStarted;

        CancellationTokenSource _cancelSource;

        CustomMonitorAgent.CollectorCommand _command;

        /// <summary>
        /// Total budget for GetFrameIfReady, which splits it into ten waits of 2000 ms each.
        /// </summary>
        const int DATA_FRAME_WAIT_TIME_MS = 20000; // 20 seconds max
        /// <summary>
        /// Pause before clear writes in ClearTargetsAsync; Stop also uses this value as its number
        /// of wait slices, giving five.
        /// </summary>
        const int WAIT_BEFORE_RESET_MS = 5;

        readonly CustomMonitorScriptManager _scriptingManager;

        /// <summary>
        /// Formulas built by Init and keyed by target name; two formula targets with the same name
        /// make Dictionary.Add throw.
        /// </summary>
        readonly Dictionary<string, MathExpression> _formulas = new Dictionary<string, MathExpression>();
        /// <summary>
        /// One argument object reused for every formula evaluation; SamplingInterval is fixed at
        /// construction and x is overwritten before each Resolve.
        /// </summary>
        readonly MathExpressionArgs MathExprArgs = new MathExpressionArgs();

        Api _api;
        /// <summary>
        /// Register reader used only for Reg targets on the APhyApp transport.
        /// </summary>
        RegApi _regApi;

        public CustomMonitorAgent(Chip chip, CustomMonitorScriptManager scriptManager, CustomMonitorSession session)
        {
            Chip = chip;
            _regApi = new RegApi((IPortConnection)chip.Port);
            // The transport protocol decides which API performs reads and clears; any protocol
            // other than Dbg and APhyApp falls back to HifApi.
            switch (Chip.ActiveTransport.Protocol)
            {
                case ProtocolType.Dbg:
                    {
                        _api = new DbgApi(Chip.ActiveTransport);
                        break;
                    }
                case ProtocolType.APhyApp:
                    {
                        _api = new APhyAppApi(Chip.ActiveTransport);
                        break;
                    }
                default:
                    {
                        _api = new HifApi(Chip.ActiveTransport);
                        break;
                    }
            }
            _scriptingManager = scriptManager;
            MathExprArgs.SamplingInterval = session.SamplingIntervalMS;
            _commandIsSet = new AutoResetEvent(false);
            _dataIsReady = new AutoResetEvent(false);
            _taskStarted = new AutoResetEvent(false);
        }

        CollectorCommand Command
        {
            get { return _command; }
            // The value is stored before the event is set, so the worker reads the new command
            // when it wakes.
            set { _command = value; _commandIsSet.Set(); }
        }

        public CustomMonitorSample ActiveDataFrame { get; private set; }

        void Init(IEnumerable<CustomMonitorTargetConfig> targets)
        {
            // Clearing first keeps a rerun with new targets from keeping formulas of the previous
            // run.
            _formulas.Clear();
            foreach (var target in targets)
            {

                if (target.IsFormulaPresented)
                {
                    var formula = new MathExpression(target.Formula);
                    _formulas.Add(target.Name, formula);
                }
            }
        }

        public void SetupCancelSource(CancellationTokenSource cancelSource)
        {
            _cancelSource = cancelSource;
        }

        public void Run(IEnumerable<CustomMonitorTargetConfig> targets)
        {
            Init(targets);

            // Resetting drops signals left from a previous run that would otherwise trigger a
            // stray frame or a false ready.
            _commandIsSet.Reset();
            _dataIsReady.Reset();
            _taskStarted.Reset();
            _task = Task.Run(async () =>
            {
                Exception error = null;
                try
                {
                    // Signalled before the loop so Run can return once the worker is executing.
                    _taskStarted.Set();
                    while (true)
                    {
                        // Blocks until Command is assigned; Command is read only after waking.
                        _commandIsSet.WaitOne();
                        if (Command == CollectorCommand.GET_DATA_FRAME)
                        {
                            ActiveDataFrame = GetDataFrame(targets);
                            // Clearing runs after the frame is stored but before readiness is
                            // signalled, so a caller receives the frame only after reset values
                            // were written.
                            await ClearTargetsAsync(targets);
                            _dataIsReady.Set();
                            continue;
                        }
                        if (Command == CollectorCommand.GET_DATA_FRAME_IN_PAUSED_MODE)
                        {
                            // Paused mode fills every field with NaN without touching the device
                            // and skips clearing.
                            ActiveDataFrame = GetDataFrame(targets, true);
                            _dataIsReady.Set();
                            continue;
                        }
                        if (Command == CollectorCommand.STOP_TASK)
                            break;

                        // Any other value ends the worker through the catch below and is logged as
                        // a failure.
                        throw new Exception($"Not supported command: {_command}");
                    }
                }
                catch (Exception e)
                {
                    // Cancellation thrown by GetDataFrame arrives here as
                    // OperationCanceledException and is logged as stopped rather than failed.
                    error = e;
                }

                if (error == null)
                {
                    Logs.Get(Chip.PortName).Info($"Capture Process for '{Chip.FullName}' completed..");
                }
                else if (error is OperationCanceledException)
                {
                    Logs.Get(Chip.PortName).Info($"Capture Process for '{Chip.FullName}' stopped..");
                }
                else
                {
                    Logs.Get(Chip.PortName).Error($"Capture Process for '{Chip.FullName}' failed..", error);
                }
            });

            // WaitOne without a timeout blocks until the worker signals, so it returns true and
            // the start log is written.
            if (_taskStarted.WaitOne())
                Logs.Get(Chip.PortName).Info($"Capture Process for '{Chip.FullName}' started..");
        }

        public void Stop()
        {
            // Without a started task there is nothing to stop.
            if (_task != null)
            {
                // When cancellation is already requested STOP_TASK is posted once to wake an idle
                // worker, and the task is waited for a single bounded period.
                if (_cancelSource.IsCancellationRequested)
                {
                    Command = CollectorCommand.STOP_TASK;
                    if (_task.Wait(2 * CommunicationOptions.DeviceResponseTimeout))
                        _task = null;
                }
                else
                {
                    // The total wait is split into five slices with STOP_TASK posted before each;
                    // for example a 1000 ms device timeout gives 2000 ms split into five waits of
                    // 400 ms.
                    var waitTimeMs = 2 * CommunicationOptions.DeviceResponseTimeout;
                    var iterations = WAIT_BEFORE_RESET_MS;
                    var waitTimeByIteration = waitTimeMs / iterations;
                    for (var i = 1; i <= iterations; i++)
                    {
                        Command = CollectorCommand.STOP_TASK;
                        if (_task.Wait(waitTimeByIteration))
                        {
                            _task = null;
                            break;
                        }
                    }
                }
                // If no wait finished, _task stays set and an error is logged, so a later Stop
                // waits again.
                if (_task != null)
                {
                    Logs.Default.Error($"Failed to wait for Capture Process '{Chip.FullName}'");
                }
            }
        }

        public void StartCaptureFrame(bool isPausedMode = false)
        {
            Command = isPausedMode ? CollectorCommand.GET_DATA_FRAME_IN_PAUSED_MODE : CollectorCommand.GET_DATA_FRAME;
        }

        public CustomMonitorSample GetFrameIfReady()
        {
            // Waits in ten slices on both the ready event and the cancellation handle; WaitAny
            // returns 0 only when _dataIsReady fired, so a timeout or cancellation falls through
            // to the checks below.
            var iterator = 10;
            var smallWait = DATA_FRAME_WAIT_TIME_MS / iterator;
            for (var i = 0; i < iterator; i++)
            {
                if (WaitHandle.WaitAny(new[] { _dataIsReady, _cancelSource.Token.WaitHandle }, smallWait) == 0)
                    return ActiveDataFrame;

                if (_cancelSource.IsCancellationRequested)
                    break;
            }

            // A timeout is logged only when it was not caused by cancellation; either way null is
            // returned.
            if (!_cancelSource.IsCancellationRequested)
                Logs.Default.Warn($"Failed to wait the Data Frame for '{Chip.FullName}'");

            return null;
        }

        CustomMonitorSample GetDataFrame(IEnumerable<CustomMonitorTargetConfig> targets, bool isPaused = false)
        {
            // Flushing makes each frame read the device afresh while targets within the same frame
            // share reads.
            _dataCache.Flush();

            var result = new CustomMonitorSample(Chip, DateTime.Now);
            foreach (var target in targets)
            {
                // Checked per target, so cancellation aborts a long frame between reads and
                // surfaces as OperationCanceledException in the worker.
                _cancelSource?.Token.ThrowIfCancellationRequested();

                // A field is NaN when paused, inactive or not matching the chip family; otherwise
                // a script reader takes precedence over a direct device read.
                var field = isPaused
                    ? new CustomMonitorField(target.Name, double.NaN)
                    : target.IsActive && target.MatchesFamily(Chip.Family)
                        ? (target.Reader != null
                            ? HandleTargetCustom(target)
                            : HandleTarget(target))
                        : new CustomMonitorField(target.Name, double.NaN);

                // Exactly one field per target is added in target order, including NaN
                // placeholders.
                result.Fields.Add(field);
            }

            return result;
        }

        /// <summary>
        /// A converter script takes precedence over a formula; a formula gets the value as x. With
        /// neither, the value passes through unchanged.
        /// </summary>
        double HandleTargetConverter(CustomMonitorTargetConfig target, double value)
        {
            if (target.Converter != null)
                return _scriptingManager.RunConverter(target.Converter, value);

            if (_formulas.ContainsKey(target.Name))
            {
                MathExprArgs.x = value;
                return _formulas[target.Name].Resolve(MathExprArgs);
            }

            return value;
        }

        /// <summary>
        /// Runs the reader script and then the converter; any exception from either is logged and
        /// yields a NaN field, so one bad script does not abort the frame.
        /// </summary>
        CustomMonitorField HandleTargetCustom(CustomMonitorTargetConfig target)
        {
            try
            {
                var value = _scriptingManager.RunReader(target.Reader);
                value = HandleTargetConverter(target, value);

                return new CustomMonitorField(target.Name, value);
            }
            catch (Exception e)
            {
                Logs.Get(Chip.PortName).Warn(format =>
                {
                    format($"Failed to handle '{target.Name}' target.", Chip.FullName);
                }, e);
            }
            return new CustomMonitorField(target.Name, double.NaN);
        }

        /// <summary>
        /// Reads raw bytes once per cache key and then decodes them. A transport and target type
        /// pair with no case below stores nothing, so the field comes out NaN.
        /// </summary>
        CustomMonitorField HandleTarget(CustomMonitorTargetConfig target)
        {
            if (!_dataCache.Contains(target))
            {
                try
                {
                    switch (_api)
                    {
                        case HifApi api:
                            switch (target.Type)
                            {
                                case CustomMonitorTargetType.Leaf:
                                    if (target.Params != null)
                                    {
                                        _dataCache[target] = api.GetP(Chip as IChip, target.Leaf.Value, (ushort)target.Size, target.Params);
                                    }
                                    else
                                    {
                                        _dataCache[target] = api.Get(Chip as IChip, target.Leaf.Value, (ushort)target.Size);
                                    }
                                    break;
                                case CustomMonitorTargetType.Reg:
                                    _dataCache[target] = api.ReadRegsData(Chip as IChip, target.Reg.Value, (uint)target.Size);
                                    break;
                            }
                            break;
                        case DbgApi api:
                            switch (target.Type)
                            {
                                case CustomMonitorTargetType.Reg:
                                    _dataCache[target] = api.ReadRegsData(target.Reg.Value, (uint)target.Size);
                                    break;
                            }
                            break;
                        case APhyAppApi api:
                            if (target.Type == CustomMonitorTargetType.APhyCommand)
                            {
                                // The chip address is read as an APhyNetworkAddress; any other
                                // address type makes the cast null and the access throw, which the
                                // catch logs.
                                var process = (Chip.Address as APhyNetworkAddress).Process;
                                var device = (Chip.Address as APhyNetworkAddress).Device;
                                var command = target.APhyAppCommand.Value;
                                var args = target.Params;

                                _dataCache[target] = api.RunCommand(process, device, command, args);
                            }
                            else if (target.Type == CustomMonitorTargetType.Reg)
                            {
                                // The register value is converted to bytes with GetBytes so it
                                // goes through the same decoding as the other reads.
                                var value = _regApi.ReadReg(Chip as IChip, target.Reg.Value);
                                _dataCache[target] = value.GetBytes();
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The cache ignores null, so a failed read is not remembered and a later
                    // target with the same key in this frame tries again.
                    _dataCache[target] = null;

                    if (target.Type == CustomMonitorTargetType.Leaf)
                    {
                        Logs.Get(Chip.PortName).Warn(format =>
                        {
                            format($"Failed to read leaf 0x{target.Leaf:X8}.", Chip.FullName);
                        }, e);
                    }
                    else if (target.Type == CustomMonitorTargetType.Reg)
                    {
                        Logs.Get(Chip.PortName).Warn(format =>
                        {
                            format($"Failed to read register 0x{target.Reg:X8}.", Chip.FullName);
                        }, e);
                    }
                    else if (target.Type == CustomMonitorTargetType.APhyCommand)
                    {
                        var command = target.APhyAppCommand.Value;
                        var args = target.Params.ToHex();
                        Logs.Get(Chip.PortName).Warn(format =>
                        {
                            format($"Failed to run command 0x{command:X4}.", Chip.FullName);
                        }, e);
                    }
                    else
                    {
                        Logs.Get(Chip.PortName).Warn(format =>
                        {
                            format($"Failed to read target '{target.Name}'.", Chip.FullName);
                        }, e);
                    }
                }
            }

            var data = _dataCache[target];
            if (data != null)
            {
                try
                {
                    // Takes countOfBytes bytes starting at StartByte, then sums them as 4-byte
                    // words. For count 2 with bytes 12 34, regBytes becomes 00 00 12 34.
                    var countOfBytes = GetCountOfBytes(target);
                    var bytes = new byte[countOfBytes];
                    Buffer.BlockCopy(data, target.StartByte, bytes, 0, countOfBytes);

                    var countOfBytesInRegister = 4;
                    var regBytes = new byte[countOfBytesInRegister];

                    double value = 0;
                    for (var i = 0; i < countOfBytes; i += countOfBytesInRegister)
                    {
                        if (countOfBytes < countOfBytesInRegister)
                            Buffer.BlockCopy(bytes, i, regBytes, countOfBytesInRegister - countOfBytes, countOfBytes);
                        else
                            Buffer.BlockCopy(bytes, i, regBytes, 0, countOfBytesInRegister);

                        // Reversing before BitConverter reads the word as big-endian on a
                        // little-endian host; 00 00 12 34 gives 0x1234.
                        var regValue = BitConverter.ToUInt32(regBytes.Reverse().ToArray(), 0);

                        // Each word is masked before summing, so a multi-word target adds the
                        // masked word values rather than joining them.
                        value += target.ApplayMask(regValue);
                    }

                    value = HandleTargetConverter(target, value);

                    return new CustomMonitorField(target.Name, value);
                }
                catch (Exception e)
                {
                    // Decoding errors, such as a byte range outside the data, are logged with the
                    // raw bytes and yield NaN.
                    Logs.Get(Chip.PortName).Warn($"Failed to parse data {BitConverter.ToString(data)}.", e);
                }
            }
            return new CustomMonitorField(target.Name, double.NaN);
        }

        /// <summary>
        /// Writes ClearData back to active targets that have it and are not Reader targets;
        /// flushing first limits de-duplication to this pass.
        /// </summary>
        async Task ClearTargetsAsync(IEnumerable<CustomMonitorTargetConfig> targets)
        {
            _clearCache.Flush();

            var targetsToReset = targets
                .Where(x => x.IsActive && x.ClearData != null && x.Type != CustomMonitorTargetType.Reader)
                .ToList();
            // Returns early so no delay is spent when nothing needs clearing.
            if (targetsToReset.Count() <= 0)
                return;

            // Puts a short pause between the frame's reads and the clear writes.
            await Task.Delay(WAIT_BEFORE_RESET_MS);

            foreach (var target in targetsToReset)
            {
                var data = target.ClearData;

                if (!_clearCache.Contains(target))
                {
                    try
                    {
                        // Only Hif leaf and register targets and Dbg register targets are written;
                        // other pairs write nothing yet still reach the Add below.
                        switch (_api)
                        {
                            case HifApi api:
                                switch (target.Type)
                                {
                                    case CustomMonitorTargetType.Leaf:
                                        api.Set(Chip as IChip, target.Leaf.Value, data);
                                        break;
                                    case CustomMonitorTargetType.Reg:
                                        api.WriteRegsData(Chip as IChip, target.Reg.Value, data);
                                        break;
                                }
                                break;
                            case DbgApi api:
                                switch (target.Type)
                                {
                                    case CustomMonitorTargetType.Reg:
                                        api.WriteRegsData(target.Reg.Value, data);
                                        break;
                                }
                                break;
                        }

                        // Recorded only after the write returns without an exception, so a failed
                        // clear is attempted again for a duplicate target later in the pass.
                        _clearCache.Add(target);
                    }
                    catch (Exception e)
                    {
                        var message = $"Failed to apply clear_data for target '{target.Name}'.";
                        Logs.Get(Chip.PortName).Warn(format =>
                        {
                            format(message, Chip.FullName);
                        }, e);
                    }
                }
            }
        }

        /// <summary>
        /// A target smaller than a word with the 0..3 byte range reads only Size bytes; otherwise
        /// the inclusive range is used. Size 2 with range 0..3 gives 2; range 4..7 gives 4.
        /// </summary>
        int GetCountOfBytes(CustomMonitorTargetConfig target)
        {
            if (target.Size < sizeof(uint) && target.StartByte == 0 && target.StopByte == 3)
                return target.Size;

            return target.StopByte - target.StartByte + 1;
        }
    }
}
