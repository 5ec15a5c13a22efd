/*
 * Drives the host-side synchronisation of one A-Phy port through a finite state machine. Callers
 * and handlers both add signals to a thread-safe FIFO queue, and each signal taken with PopInput
 * is passed to HandleInput. HandleInput maps the signal to a new state and then runs that state's
 * handler. A handler sends application commands to the local VA7044 or a remote VA7031 and reports
 * its outcome by pushing the next signal, so one state leads to the next through the queue. A
 * private set of wrappers turns every command exception into a logged false result, which lets the
 * handlers branch on plain booleans.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Regs;
using ValUE.Common.Extensions.Privito;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    public class APhySyncFsm
    {
        #region Constants

        /// <summary>
        /// Default for PeekInputTimeout. AnyInput waits this long before a handler decides that no
        /// other signal is coming.
        /// </summary>
        public const int WAIT_INPUT_TIMEOUT_MS = 500;
        /// <summary>
        /// OnInit7044 waits this long before resetting the local chip, but only when the app
        /// version is at least 2.0.15.
        /// </summary>
        public const int WAIT_BEFORE_RESET_7044_INIT_STATE_MS = 1000;

        /// <summary>
        /// Event mask sent to RegisterToEventCommand when the local chip or a remote is registered.
        /// It is cast to uint at the call.
        /// </summary>
        private const Va70xxEventBitmaskEnum EVENTS_BITMASK = (Va70xxEventBitmaskEnum)0x66;

        /// <summary>
        /// Event mask used only when registering to FuSa events.
        /// </summary>
        private const Va70xxEventBitmaskEnum FUSA_EVENTS_BITMASK = (Va70xxEventBitmaskEnum)0x5A;

        #endregion

        public Port Port { get; }

        /// <summary>
        /// Creates the command API once from the port. Every handler and wrapper sends through it.
        /// </summary>
        public APhySyncFsm(Port port)
        {
            Port = port;
            Api = Port.CreateAPhyApi();
        }

        public APhyAppApi Api { get; }

        /// <summary>
        /// Handlers read this without a null check, so it must be set before any signal is handled.
        /// Many commands here target this address.
        /// </summary>
        public APhyNetworkAddress Local { get; set; }

        /// <summary>
        /// Uses the BlockingCollection default backing, which is a ConcurrentQueue, so signals come
        /// out in the order they were pushed and may be added from any thread.
        /// </summary>
        private BlockingCollection<APhySyncFsmInput> _inputsQueue = new BlockingCollection<APhySyncFsmInput>();

        /// <summary>
        /// Poll window in milliseconds that OnBoot and OnInit7044 pass to AnyInput.
        /// </summary>
        public int PeekInputTimeout { get; set; } = WAIT_INPUT_TIMEOUT_MS;

        /// <summary>
        /// Maps each local A-Phy port to the address of the remote chip behind it. This class only
        /// reads it. OnLinkUp needs the linked remote to be present as a value.
        /// </summary>
        public System.Collections.Generic.Dictionary<APhyPortEnum, APhyNetworkAddress> Remotes { get; } =
            new System.Collections.Generic.Dictionary<APhyPortEnum, APhyNetworkAddress>();

        /// <summary>
        /// The state before the latest transition. OnInit7044, OnIdle and the Idle case in
        /// HandleInput use it to tell how the current state was entered.
        /// </summary>
        private SyncFsmStateEnum PrevState { get; set; }

        private SyncFsmStateEnum CurrentState { get; set; }

        private APhySyncFsmInput LastInput { get; set; }

        /// <summary>
        /// These flags compare the VA7044 app version on the port and decide which command
        /// sequences are sent.
        /// </summary>
        public bool GR_OR_EQ_2_0_7 => Port.APhyVa7044AppVersion.IsGE(2, 0, 7);

        public bool GR_OR_EQ_2_0_11 => Port.APhyVa7044AppVersion.IsGE(2, 0, 11);

        public bool GR_OR_EQ_2_0_13 => Port.APhyVa7044AppVersion.IsGE(2, 0, 13);

        public bool GR_OR_EQ_3_5_1 => Port.APhyVa7044AppVersion.IsGE(3, 5, 1);

        public bool GR_OR_EQ_3_5_2 => Port.APhyVa7044AppVersion.IsGE(3, 5, 2);

        /// <summary>
        /// Reset is the only helper that carries an address. OnReset reads that address from
        /// LastInput to choose which chip to reset.
        /// </summary>
        public void PUSH_RESET(APhyNetworkAddress address)
        {
            PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Reset, address);
        }

        public void PUSH_IDLE()
        {
            PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Idle);
        }

        public void PUSH_ERROR()
        {
            PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Error);
        }

        /// <summary>
        /// Only enqueues the signal. Its effect happens later, when the signal is popped and passed
        /// to HandleInput.
        /// </summary>
        public void PushInput(SyncFsmSignalEnum signal, APhyNetworkAddress address = null)
        {
            _inputsQueue.Add(new APhySyncFsmInput(signal, address));
        }

        /// <summary>
        /// Returns false when the timeout passes with nothing queued. The token can cancel the
        /// wait; BlockingCollection reports that by throwing OperationCanceledException.
        /// </summary>
        public bool PopInput(out APhySyncFsmInput result, int timeoutMs, CancellationToken token)
        {
            return _inputsQueue.TryTake(out result, timeoutMs, token);
        }

        /// <summary>
        /// Checks whether any signal is waiting without taking it. Handlers use this to hold back
        /// their default follow-up signal when something else has already been queued.
        /// </summary>
        public bool AnyInput(int timeoutMs)
        {
            if (_inputsQueue.Count > 0)
                return true;

            var sw = Stopwatch.StartNew();

            // Polls the count every 10 ms. With the default 500 ms that is about 50 checks, so the
            // method can return up to one poll interval after a signal arrives.
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (_inputsQueue.Count > 0)
                    return true;

                Thread.Sleep(10);
            }

            return false;
        }

        /// <summary>
        /// Applies one signal. It transitions first, then runs the handler for the resulting state,
        /// then publishes that state on the port. Handlers never set CurrentState directly; they
        /// only push further signals.
        /// </summary>
        public void HandleInput(APhySyncFsmInput input)
        {
            // A signal without an address is logged with the text None.
            Logs.Get(Port.Name).Info(
                $"FSM handling signal {(input.Address.IsNotNull() ? input.Address.Process.ToString() : "None")}:{input.Signal} in state {CurrentState}.");

            // This must come before the switch, because the switch dispatches on the state chosen
            // from this signal.
            TransitToNextState(input);

            switch (CurrentState)
            {
                case SyncFsmStateEnum.kSyncFsmState_Boot:
                    {
                        OnBoot();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_Reset:
                    {
                        OnReset();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_Wait4Host:
                    {
                        OnWait4Host();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_Init7044:
                    {
                        OnInit7044();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_LinkUP:
                    {
                        OnLinkUp();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_MnSteady:
                    {
                        OnMnSteady();
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_Idle:
                    {
                        // Idle can be re-entered many times, for example through repeated
                        // PUSH_IDLE. OnIdle runs only on the first entry, when the state changes
                        // from something else to Idle.
                        if (PrevState != SyncFsmStateEnum.kSyncFsmState_Idle)
                        {
                            OnIdle();
                        }
                        break;
                    }

                case SyncFsmStateEnum.kSyncFsmState_Error:
                    OnError();
                    break;

                default:
                    Logs.Get(Port.Name).Error($"Unsupported FSM state '{CurrentState}'.");
                    break;
            }

            // Set after the handler runs. Any follow-up signal the handler pushed is still queued,
            // so the port shows the state that was just handled.
            Port.APhySyncState = CurrentState;
        }

        /// <summary>
        /// Chooses the state from the signal alone; the current state has no effect. For example,
        /// Detect7031 leads to LinkUP from any state.
        /// </summary>
        private void TransitToNextState(APhySyncFsmInput input)
        {
            var nextState = CurrentState;

            switch (input.Signal)
            {
                case SyncFsmSignalEnum.kSyncFsmSignal_Bring7044ToNvmOper:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Boot;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Reset:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Reset;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Wait4Host:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Wait4Host;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Detect7044:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Init7044;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Detect7031:
                    nextState = SyncFsmStateEnum.kSyncFsmState_LinkUP;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_MnSteady:
                    nextState = SyncFsmStateEnum.kSyncFsmState_MnSteady;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Idle:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Idle;
                    break;

                case SyncFsmSignalEnum.kSyncFsmSignal_Error:
                    nextState = SyncFsmStateEnum.kSyncFsmState_Error;
                    break;

                // An unknown signal keeps the current state. PrevState then equals CurrentState,
                // so the same handler runs again, except in Idle, where OnIdle is skipped.
                default:
                    Logs.Get(Port.Name).Error($"Unknown FSM signal '{input.Signal}'.");
                    break;
            }

            // This is the only place that records the previous state and the last input. OnReset
            // and OnLinkUp read the address from LastInput.
            PrevState = CurrentState;
            CurrentState = nextState;
            LastInput = input;

            // Suppresses the event and the log for Idle to Idle only. Every other move, including
            // a repeat of a non-Idle state, is reported.
            if (PrevState != SyncFsmStateEnum.kSyncFsmState_Idle
                || CurrentState != SyncFsmStateEnum.kSyncFsmState_Idle)
            {
                StateChanged?.Invoke(new APhySyncFsmMove(PrevState, input.Signal, CurrentState));

                Logs.Get(Port.Name).Info(
                    $"FSM '{PrevState}' => '{input.Signal}' => '{CurrentState}'");
            }
        }

        /// <summary>
        /// Invoked synchronously on the thread that handles the signal, with the previous state,
        /// the signal and the new state.
        /// </summary>
        public Action<APhySyncFsmMove> StateChanged { get; set; }

        #region Events & Commands handlers

        /// <summary>
        /// Entered through Bring7044ToNvmOper, which OnReset pushes after resetting a VA7044. It
        /// checks the local chip, registers as controller and for events, and then decides between
        /// Detect7044, Idle, Reset and Error.
        /// </summary>
        private void OnBoot()
        {
            if (!ValidateChip(Local, ChipFamily.VA7044))
            {
                PUSH_ERROR();
                return;
            }

            // The FuSa registration results are not used to choose the next signal. Only the local
            // registrations below can stop the boot.
            if (Port.IsAPhyAppB0 && !Port.IsAPhyAppMultiCluster)
            {
                app_register_ctrl(APhyNetworkAddress.FuSa);
                TryRegisterToFusaEvents();
            }

            // app_register_ctrl returns true without sending anything when the port is not
            // multi-client, so this step fails only on a real command error.
            if (!app_register_ctrl(Local))
            {
                PUSH_ERROR();
                return;
            }

            if (!aphy_client_register_to_events(Local))
            {
                PUSH_ERROR();
                return;
            }

            // When the local client accepts ClientReady, the device state alone decides the next
            // step. When it refuses, the prior and current host states read back decide it
            // instead.
            if (app_client_ready(Local))
            {
                // If another signal arrived during the peek window, nothing is pushed and the
                // queued signal takes over.
                if (!AnyInput(PeekInputTimeout))
                {
                    app_get_states(Local,
                        out HostStateEnum prevHostState,
                        out HostStateEnum currHostState,
                        out DeviceStateEnum deviceState);

                    if (deviceState == DeviceStateEnum.kDeviceState_Wait4Host)
                    {
                        PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Detect7044, Local);
                    }
                    else
                    {
                        PUSH_IDLE();
                    }

                    return;
                }
            }
            else if (app_get_states(Local,
                out HostStateEnum prevHostState,
                out HostStateEnum currHostState,
                out DeviceStateEnum deviceState))
            {
                // Differing host states mean the host-state machine is not settled, so the local
                // chip is reset and the boot starts again.
                if (prevHostState != currHostState)
                {
                    PUSH_RESET(Local);
                    return;
                }

                // The local chip is already initialised, so remotes with an active link are
                // re-registered or relinked before going Idle.
                if (currHostState == HostStateEnum.kHostState_Init7044)
                {
                    TryRecoverNonOperationalRemotes();
                    PUSH_IDLE();
                    return;
                }

                if (currHostState == HostStateEnum.kHostState_Wait4Host)
                {
                    if (deviceState == DeviceStateEnum.kDeviceState_Wait4Host)
                    {
                        // This Detect7044 carries no address. OnInit7044 uses Local anyway, so the
                        // address is not needed.
                        PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Detect7044);
                        return;
                    }
                    else
                    {
                        PUSH_IDLE();
                        return;
                    }
                }

                // Any other settled host state falls through to a local reset.
                PUSH_RESET(Local);
                return;
            }
            else
            {
                // The states could not be read at all.
                PUSH_ERROR();
            }
        }

        /// <summary>
        /// Resets whichever chip is named by the Reset signal. A VA7044 is then taken back through
        /// Boot; a remote is only reset and no follow-up signal is pushed.
        /// </summary>
        private void OnReset()
        {
            // Every Reset signal pushed here carries an address, so this is expected to be
            // non-null.
            var address = LastInput.Address;

            try
            {
                Api.Run<ChangeStateCommand>(
                    x =>
                    {
                        x.Init(HostStateEnum.kHostState_Reset);
                    })
                .On(address)
                .Execute();

                // Pauses after resetting a VA7044 before the Boot signal is queued below.
                if (address.Process.IsVa7044())
                {
                    Thread.Sleep(100);
                }
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to reset {address.Process}.", exc);
            }

            // Boot is queued even if the reset command threw, so a failed reset of the local chip
            // still leads to a new boot attempt.
            if (address.Process.IsVa7044())
            {
                PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Bring7044ToNvmOper, address);
            }
        }

        /// <summary>
        /// Puts the local chip into host state Wait4Host. Success leads to Idle and any exception
        /// leads to Error.
        /// </summary>
        private void OnWait4Host()
        {
            var local = Local;

            try
            {
                Api.Run<ChangeStateCommand>(
                    x =>
                    {
                        x.Init(HostStateEnum.kHostState_Wait4Host);
                    })
                .On(local)
                .Execute();

                PUSH_IDLE();
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error("Failed on 'OnWait4Host'.", exc);
                PUSH_ERROR();
            }
        }

        /// <summary>
        /// Moves the local host through ReadPorts and then Init7044, but only if the device is
        /// waiting for the host. Otherwise it falls back to a local reset.
        /// </summary>
        private void OnInit7044()
        {
            var local = Local;
            var isCurrentStateWait4Host = false;

            // When coming straight from Boot, OnBoot has just seen the device in Wait4Host, so the
            // states are not read again.
            if (PrevState == SyncFsmStateEnum.kSyncFsmState_Boot)
            {
                isCurrentStateWait4Host = true;
            }
            else if (app_get_states(
                local,
                out HostStateEnum prevHostState,
                out HostStateEnum currHostState,
                out DeviceStateEnum deviceState))
            {
                // The host states must be equal, meaning settled, and the device must be waiting.
                // If the states cannot be read, the code takes the reset branch.
                if (prevHostState == currHostState
                    && deviceState == DeviceStateEnum.kDeviceState_Wait4Host)
                {
                    isCurrentStateWait4Host = true;
                }
            }

            if (isCurrentStateWait4Host)
            {
                try
                {
                    // ReadPorts is sent before Init7044. The log line between them marks the point
                    // from which link-up signals can be handled.
                    Api.Run<ChangeStateCommand>(x => 
                    {
                        x.Init(HostStateEnum.kHostState_ReadPorts);
                    })
                    .On(local)
                    .Execute();
                    
                    Logs.Get(Port.Name).Info("Ready to handle any 'LINK UP'...");
                    
                    Api.Run<ChangeStateCommand>(
                    x =>
                    {
                        x.Init(HostStateEnum.kHostState_Init7044);
                    })
                    .On(local)
                    .Execute();

                    // Idle is pushed only when nothing else was queued in the peek window, so a
                    // Detect7031 pushed meanwhile is handled first.
                    if (!AnyInput(PeekInputTimeout))
                    {
                        PUSH_IDLE();
                    }
                }
                catch (Exception exc)
                {
                    Logs.Get(Port.Name).Error("Failed on 'OnInit7044'.", exc);
                    PUSH_ERROR();
                }
            }
            else
            {
                // Newer app versions get a 1000 ms pause before the reset. The Reset signal then
                // leads, through OnReset, back to Boot.
                if (Port.APhyVa7044AppVersion.IsGE(2, 0, 15))
                {
                    Thread.Sleep(WAIT_BEFORE_RESET_7044_INIT_STATE_MS);
                }

                PUSH_RESET(Local);
            }
        }

        /// <summary>
        /// Brings up the link to the remote named by the Detect7031 signal. It configures the local
        /// port, then the remote, and then either waits for an MnSteady signal, goes Idle, resets
        /// the remote or fails.
        /// </summary>
        private void OnLinkUp()
        {
            var local = Local;
            var va7031 = LastInput.Address;
            // Finds the local port whose Remotes value matches the remote address. First throws
            // InvalidOperationException if no entry matches.
            var port = Remotes.Where(x => x.Value == va7031).First().Key;
            uint rtd;

            // Older apps skip the explicit VA7044 link-up on the port.
            if (GR_OR_EQ_2_0_13)
            {
                if (!aphy_link_up_7044(local, port))
                {
                    PUSH_ERROR();
                    return;
                }
            }

            // RTD is the initial-latency parameter read for the local port. It is later passed to
            // the VA7031 link-up. Apps older than 2.0.11 use 0 and never send that link-up.
            if (GR_OR_EQ_2_0_11)
            {
                if (!TryReadRTD(local, port, out rtd))
                {
                    PUSH_ERROR();
                    return;
                }
            }
            else
            {
                rtd = 0;
            }

            // Both registrations happen before ClientReady is tried, so that either branch below
            // can send commands to the remote.
            if (!app_register_ctrl(va7031))
            {
                PUSH_ERROR();
                return;
            }

            if (!aphy_client_register_to_events(va7031))
            {
                PUSH_ERROR();
                return;
            }

            // A remote that accepts ClientReady gets the full setup: local clock input and MSIO AL
            // on, remote ReadPorts, remote link-up, and remote clock output on. Nothing is pushed
            // after that, so the machine stays in LinkUP until an MnSteady signal arrives.
            if (app_client_ready(va7031))
            {
                if (!rclk_set_input_state(local, port, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                if (!msio_al_set_state(local, port, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                // Only this branch sets the remote host state. In the other branch the remote must
                // already report Init7044.
                if (!app_set_state(va7031, HostStateEnum.kHostState_ReadPorts))
                {
                    PUSH_ERROR();
                    return;
                }

                if (GR_OR_EQ_2_0_11)
                {
                    if (!aphy_link_up_7031(va7031, APhyPortEnum.Port_0, rtd))
                    {
                        PUSH_ERROR();
                        return;
                    }
                }

                if (!rclk_set_output_state(va7031, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                // This message is the only result of a successful setup here. No signal is queued.
                Logs.Get(Port.Name).Info($"Ready to handle 'MN STEADY' from '{va7031}'...");
            }
            else if (app_get_states(
                va7031,
                out HostStateEnum prevHostState,
                out HostStateEnum currHostState,
                out DeviceStateEnum deviceState))
            {
                // Host states that are not settled on the remote cause only that remote to be
                // reset. OnReset does not reboot the local chip for a VA7031 address.
                if (prevHostState != currHostState)
                {
                    Logs.Get(Port.Name).Info(
                        $"Device {va7031} will be reset. States: {prevHostState}, {currHostState}, {deviceState}.");

                    PUSH_RESET(va7031);
                    return;
                }

                // A settled remote that is not in Init7044 is also reset.
                if (currHostState != HostStateEnum.kHostState_Init7044)
                {
                    Logs.Get(Port.Name).Info(
                        $"Device {va7031} will be reset. States: {prevHostState}, {currHostState}, {deviceState}.");

                    PUSH_RESET(va7031);
                    return;
                }

                // The local side of this port is enabled the same way as in the ClientReady
                // branch, before any version-specific steps run.
                if (!rclk_set_input_state(local, port, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                if (!msio_al_set_state(local, port, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                // From 3.5.1 the remote's virtual FIFO deviation must settle before TS checking is
                // enabled. Recovery-clock notifications are muted during the polling and then
                // restored with the same mask.
                if (GR_OR_EQ_3_5_1)
                {
                    if (!aphy_link_up_7031(va7031, APhyPortEnum.Port_0, rtd))
                    {
                        PUSH_ERROR();
                        return;
                    }

                    if (!rclk_set_output_state(va7031, EnDisStateEnum.Enable))
                    {
                        PUSH_ERROR();
                        return;
                    }

                    var unsubscribeInfo = new NotificationInfo
                    {
                        blockId = BLOCK_ID_Enum.kBLOCK_ID_RECOVERY_CLOCK,
                        blockIfNum = 0,
                        notifications = 0x18
                    };

                    // A failure here aborts with Error before the deviation is polled.
                    if (!app_unsubscribe_from_notification(va7031, unsubscribeInfo))
                    {
                        PUSH_ERROR();
                        return;
                    }

                    // Polls at most 30 times, with retries running from 1 to 30, and sleeps 100 ms
                    // after each reading that is out of range. If every reading is out of range
                    // the loop waits about 3 s in total.
                    var retries = 1;
                    var isDeviationInRange = false;
                    uint deviation = 0;

                    do
                    {
                        // A failed read ends the polling early. It is then handled like an
                        // out-of-range result, and the deviation stays 0 because the wrapper sets
                        // it to 0.
                        if (!rclk_get_virt_fifo_deviation(va7031, out deviation))
                        {
                            break;
                        }

                        // The check is inclusive at both ends. For example, a reading of 0x200
                        // lies between 0x190 and 0x210 and ends the loop, while 0x180 is below the
                        // range and leads to another poll.
                        if (deviation >= 0x190 && deviation <= 0x210)
                        {
                            Logs.Get(Port.Name).Info($"Virtual FIFO deviation: 0x{deviation:X}.");

                            isDeviationInRange = true;
                            break;
                        }

                        Thread.Sleep(100);
                        retries++;
                    }
                    while (retries <= 30);

                    // The restore happens whatever the polling result, before the result is acted
                    // on.
                    if (!app_subscribe_to_notification(va7031, unsubscribeInfo))
                    {
                        PUSH_ERROR();
                        return;
                    }

                    // TS checking is enabled on the local port first. If that fails the result is
                    // Error. If only the remote fails, the remote is reset. Success goes to Idle.
                    if (isDeviationInRange)
                    {
                        if (msio_set_ts_check_state(local, port, EnDisStateEnum.Enable))
                        {
                            if (!msio_set_ts_check_state(va7031, APhyPortEnum.Port_0, EnDisStateEnum.Enable))
                            {
                                PUSH_RESET(va7031);
                                return;
                            }

                            PUSH_IDLE();
                            return;
                        }

                        PUSH_ERROR();
                        return;
                    }

                    Logs.Get(Port.Name).Info(
                        $"Virtual FIFO Deviation '{va7031}' is out of range (value:0x{deviation:X}, timeout:{3})");

                    // From 3.5.2 an out-of-range deviation leads to a recovery of the remote clock
                    // instead of a reset. MSIO AL is turned off and on again, the PLL is disabled,
                    // the clock logic is reset, and recovery-clock notifications are subscribed
                    // with another mask. The machine then waits for MnSteady.
                    if (GR_OR_EQ_3_5_2)
                    {
                        if (!msio_al_set_state(va7031, APhyPortEnum.Port_0, EnDisStateEnum.Disable))
                        {
                            PUSH_ERROR();
                            return;
                        }

                        if (!msio_al_set_state(va7031, APhyPortEnum.Port_0, EnDisStateEnum.Enable))
                        {
                            PUSH_ERROR();
                            return;
                        }

                        if (!rclk_set_pll_state(va7031, EnDisStateEnum.Disable))
                        {
                            PUSH_ERROR();
                            return;
                        }

                        if (!rclk_reset_logic(va7031))
                        {
                            PUSH_ERROR();
                            return;
                        }

                        var subscribeInfo = new NotificationInfo
                        {
                            blockId = BLOCK_ID_Enum.kBLOCK_ID_RECOVERY_CLOCK,
                            blockIfNum = 0,
                            notifications = 0x084
                        };

                        if (!app_subscribe_to_notification(va7031, subscribeInfo))
                        {
                            PUSH_ERROR();
                            return;
                        }

                        Logs.Get(Port.Name).Info($"Ready to handle 'MN STEADY' from '{va7031}'...");
                        return;
                    }

                    // Versions from 3.5.1 up to but not including 3.5.2 reset the remote when the
                    // deviation stays out of range.
                    PUSH_RESET(va7031);
                    return;
                }

                // Before 3.5.1 there is no deviation polling. From 2.0.7 the code only subscribes
                // to recovery-clock notifications, then links up the remote and enables its clock
                // output.
                if (GR_OR_EQ_2_0_7)
                {
                    var subscribeInfo = new NotificationInfo
                    {
                        blockId = BLOCK_ID_Enum.kBLOCK_ID_RECOVERY_CLOCK,
                        blockIfNum = 0,
                        notifications = 0x084
                    };

                    if (!app_subscribe_to_notification(va7031, subscribeInfo))
                    {
                        PUSH_ERROR();
                        return;
                    }
                }

                // Sent only when RTD was read above, because both steps are gated by the same
                // version check.
                if (GR_OR_EQ_2_0_11)
                {
                    if (!aphy_link_up_7031(va7031, APhyPortEnum.Port_0, rtd))
                    {
                        PUSH_ERROR();
                        return;
                    }
                }

                if (!rclk_set_output_state(va7031, EnDisStateEnum.Enable))
                {
                    PUSH_ERROR();
                    return;
                }

                // As in the ClientReady branch, nothing is queued. An MnSteady signal is expected
                // next.
                Logs.Get(Port.Name).Info($"Ready to handle 'MN STEADY' from '{va7031}'...");
            }
            else
            {
                PUSH_ERROR();
            }
        }

        /// <summary>
        /// Runs once per entry into Idle. It logs the local states and, unless Idle came from
        /// Wait4Host, logs the states of each remote whose link is not down. It sends no
        /// configuration commands.
        /// </summary>
        private void OnIdle()
        {
            var local = Local;

            if (app_get_states(
                local,
                out HostStateEnum prevHostState,
                out HostStateEnum currHostState,
                out DeviceStateEnum deviceState))
            {
                Logs.Get(Port.Name).Info(
                    $"States of '{local.Process}' are '{prevHostState}', '{currHostState}' and '{deviceState}'.");
            }

            // After Wait4Host only the local states are logged, and the remotes are not checked.
            if (PrevState == SyncFsmStateEnum.kSyncFsmState_Wait4Host)
            {
                return;
            }

            // Ports are walked from Port_0 to Port_3 inclusive. A port missing from Remotes is
            // skipped.
            for (var port = APhyPortEnum.Port_0; port <= APhyPortEnum.Port_3; ++port)
            {
                if (Remotes.TryGetValue(port, out APhyNetworkAddress va7031))
                {
                    var linkQuality = LinkQualityLevelEnum.LinkDown;

                    try
                    {
                        // If the link quality cannot be read it stays LinkDown, so that remote is
                        // skipped rather than failing the loop.
                        linkQuality = Api.GetLinkQuality(local, port);
                    }
                    catch (Exception exc)
                    {
                        Logs.Get(Port.Name).Error($"Failed to read A-Phy link info '{port}'.", exc);
                    }

                    // The out variables from the local read are reused here for each remote.
                    if (linkQuality != LinkQualityLevelEnum.LinkDown)
                    {
                        var remote = va7031;

                        if (app_get_states(
                            remote,
                            out prevHostState,
                            out currHostState,
                            out deviceState))
                        {
                            Logs.Get(Port.Name).Info(
                                $"States of '{remote.Process}' are '{prevHostState}', '{currHostState}' and '{deviceState}'.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only logs the state. Leaving Error depends on a later signal, because no handler here
        /// reacts to this state.
        /// </summary>
        private void OnError()
        {
            Logs.Get(Port.Name).Warn($"Device-Host Sync is in '{SyncFsmStateEnum.kSyncFsmState_Error}'.");
        }

        #endregion

        #region A-Phy API

        /// <summary>
        /// Reads the configuration register and compares the chip family. A mismatch is thrown into
        /// the same catch as a read failure, so both are logged and both return false.
        /// </summary>
        private bool ValidateChip(APhyNetworkAddress address, ChipFamily family)
        {
            try
            {
                var cfg = Api.ReadReg<BndCfgReg>(address);

                if (cfg.ChipFamily != family)
                {
                    // The exception carries the expected and actual family into the log.
                    throw new Exception($"Expected chip {family} but actual is {cfg.ChipFamily}.");
                }

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to validate chip {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Like the other command wrappers below, this returns true when Execute completes and
        /// false after logging any exception, so callers branch on the result without try/catch.
        /// </summary>
        private bool app_subscribe_to_notification(APhyNetworkAddress address, NotificationInfo notification)
        {
            try
            {
                Api.Run<SubscribeToNotificationCommand>(
                    x =>
                    {
                        x.Init(notification.blockId, notification.blockIfNum, notification.notifications);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to subscribe to notifications for {address}.", exc);
            }

            return false;
        }

        private bool app_unsubscribe_from_notification(APhyNetworkAddress address, NotificationInfo notification)
        {
            try
            {
                Api.Run<UnsubscribeFromNotificationCommand>(
                    x =>
                    {
                        x.Init(notification.blockId, notification.blockIfNum, notification.notifications);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to unsubscribe from notifications for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Uses the same block, interface and mask fields as the subscribe and unsubscribe
        /// wrappers, with NotificationClearCommand.
        /// </summary>
        private bool app_clear_notification(APhyNetworkAddress address, NotificationInfo notification)
        {
            try
            {
                Api.Run<NotificationClearCommand>(
                    x =>
                    {
                        x.Init(notification.blockId, notification.blockIfNum, notification.notifications);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to clear notifications for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Sets the host state on any address. OnLinkUp uses it to put a remote into ReadPorts.
        /// </summary>
        private bool app_set_state(APhyNetworkAddress address, HostStateEnum state)
        {
            try
            {
                Api.Run<ChangeStateCommand>(
                    x =>
                    {
                        x.Init(state);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to change host state for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Reads the prior host state, current host state and device state in one command. On
        /// failure all three are set to their defaults and false is returned, so callers must check
        /// the result before trusting the values.
        /// </summary>
        private bool app_get_states(APhyNetworkAddress address, out HostStateEnum prevHostState, out HostStateEnum currHostState, out DeviceStateEnum deviceState)
        {
            try
            {
                (prevHostState, currHostState, deviceState) = Api.Run<GetStatesCommand>()
                    .On(address)
                    .Execute()
                    .States;

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to read states of {address}.", exc);
            }

            // Out parameters must be assigned on every path. These defaults are used only when the
            // read failed.
            prevHostState = default;
            currHostState = default;
            deviceState = default;
            return false;
        }

        /// <summary>
        /// The link runs in mission mode; only the local states are logged.
        /// </summary>
        private void OnMnSteady()
        {
            if (app_get_states(Local, out var prevHostState, out var currHostState, out var deviceState))
            {
                Logs.Get(Port.Name).Info(
                    $"States of '{Local.Process}' are '{prevHostState}', '{currHostState}' and '{deviceState}'.");
            }
        }

        /// <summary>
        /// Callers treat a refusal as a normal branch and fall back to reading states, so the
        /// failure is logged at Info level.
        /// </summary>
        private bool app_client_ready(APhyNetworkAddress address)
        {
            try
            {
                Api.Run<ClientReadyCommand>()
                    .On(address)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Info(
                    $"Failed to notify the service {address} that client is ready.", exc);
            }

            return false;
        }

        /// <summary>
        /// On a port that is not multi-client there is nothing to register, so the method reports
        /// success without sending a command.
        /// </summary>
        private bool app_register_ctrl(APhyNetworkAddress address)
        {
            if (!Port.IsAPhyAppMultiClient)
            {
                return true;
            }

            var res = false;

            try
            {
                Api.Run<RegisterControllerCommand>()
                    .On(address)
                    .Execute();

                res = true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to register controller for {address}.", exc);
            }

            // A successful registration clears the matching controller-lost flag, on the port for
            // FuSa or on the chip whose address matches.
            if (res)
            {
                if (address.Process == CyletraProcIdEnum.FuSa)
                {
                    Port.APhyFusaControllerStatusLost = false;
                }
                else
                {
                    // SingleOrDefault throws if two chips share the address. If none matches, only
                    // the flag update is skipped and success is still returned.
                    var chip = Port.Chips.SingleOrDefault(x => x.Address == address);

                    if (chip.IsNotNull())
                    {
                        chip.APhyControllerStatusLost = false;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Registers the address for the events in EVENTS_BITMASK. OnBoot calls it for the local
        /// chip and OnLinkUp for a remote.
        /// </summary>
        private bool aphy_client_register_to_events(APhyNetworkAddress address)
        {
            try
            {
                Api.Run<RegisterToEventCommand>(x => x.Init((uint)EVENTS_BITMASK))
                    .On(address)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to register to events for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Same command as aphy_client_register_to_events, but always sent to the FuSa address with
        /// FUSA_EVENTS_BITMASK.
        /// </summary>
        private bool TryRegisterToFusaEvents()
        {
            try
            {
                Api.Run<RegisterToEventCommand>(x => x.Init((uint)FUSA_EVENTS_BITMASK))
                    .On(APhyNetworkAddress.FuSa)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error("Failed to register to FuSa events.", exc);
            }

            return false;
        }

        /// <summary>
        /// Called from OnBoot when the local host is already in Init7044. For each remote whose
        /// link is not down, it either re-registers with the remote or queues a Detect7031 so that
        /// OnLinkUp relinks it.
        /// </summary>
        private void TryRecoverNonOperationalRemotes()
        {
            var local = Local;

            for (var port = APhyPortEnum.Port_0; port <= APhyPortEnum.Port_3; port++)
            {
                if (Remotes.TryGetValue(port, out APhyNetworkAddress va7031))
                {
                    var linkQuality = LinkQualityLevelEnum.LinkDown;

                    try
                    {
                        linkQuality = Api.GetLinkQuality(local, port);
                    }
                    catch (Exception exc)
                    {
                        Logs.Get(Port.Name).Error($"Failed to read A-Phy link info '{port}'.", exc);
                    }

                    if (linkQuality != LinkQualityLevelEnum.LinkDown)
                    {
                        var remote = va7031;

                        if (app_get_states(
                            remote,
                            out HostStateEnum prevHostState,
                            out HostStateEnum currHostState,
                            out DeviceStateEnum deviceState))
                        {
                            // The branch depends on the remote's prior host state. Init7044 means
                            // only the controller and the event registration are renewed, and
                            // their results are not checked.
                            if (prevHostState == HostStateEnum.kHostState_Init7044)
                            {
                                // Re-Register controller Id if needed
                                app_register_ctrl(remote);
                                aphy_client_register_to_events(remote);
                            }
                            else
                            {
                                // The Detect7031 signals queued here are handled after the Idle
                                // that OnBoot pushes next, one per remote.
                                PushInput(SyncFsmSignalEnum.kSyncFsmSignal_Detect7031, va7031);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// rtd is set to 0 first, so callers see 0 whenever false is returned.
        /// </summary>
        private bool TryReadRTD(APhyNetworkAddress address, APhyPortEnum aphyPort, out uint rtd)
        {
            rtd = 0;

            try
            {
                // The value of the init-latency parameter is cast to uint and returned as the RTD.
                rtd = Api.Run<APhyReadParamsCommand>(x =>
                {
                    x.Init(aphyPort, APhyReadParamsEnum.kReadParams_InitLatency);
                })
                .On(address)
                .Execute(x => (uint)x.Value);

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to read RTD for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Sends the VA7044-side link-up for a single local port.
        /// </summary>
        private bool aphy_link_up_7044(APhyNetworkAddress address , APhyPortEnum port)
        {
            try
            {
                Api.Run<APhyLinkUp7044Command>(x =>
                {
                    x.Init(port);
                })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to link up VA7044 for {address} on port {port}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Sends the VA7031-side link-up. It needs the RTD read from the local port on the VA7044.
        /// </summary>
        private bool aphy_link_up_7031(APhyNetworkAddress address, APhyPortEnum port, uint rtd)
        {
            try
            {
                Api.Run<APhyLinkUp7031Command>(x =>
                {
                    x.Init(port, rtd);
                })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to link up VA7031 for {address} on port {port}.", exc);
            }

            return false;
        }

        /// <summary>
        /// The port is cast to byte for this command. The TS-check command takes the enum directly.
        /// </summary>
        private bool rclk_set_input_state(APhyNetworkAddress address, APhyPortEnum port, EnDisStateEnum state)
        {
            try
            {
                Api.Run<RclkSetInputStateCommand>(x => x.Init((byte)port, state))
                    .On(address)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to set rclk input state for {address} on port {port}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Enables or disables the recovered-clock output on the given chip. There is no port
        /// argument.
        /// </summary>
        private bool rclk_set_output_state(APhyNetworkAddress address, EnDisStateEnum state)
        {
            try
            {
                Api.Run<RclkSetOutputStateCommand>(
                    x =>
                    {
                        x.Init(state);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to set rclk output state for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// deviation is set to 0 before the command is sent, so a failed read returns false with a
        /// value of 0.
        /// </summary>
        private bool rclk_get_virt_fifo_deviation(APhyNetworkAddress address, out uint deviation)
        {
            deviation = 0;

            try
            {
                deviation = Api.Run<RclkGetVirtualFifoDeviationCommand>()
                    .On(address)
                    .Execute(x => x.Deviation);

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to read virtual FIFO deviation for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Resets the recovered-clock output logic. OnLinkUp sends it only during the deviation
        /// recovery from 3.5.2.
        /// </summary>
        private bool rclk_reset_logic(APhyNetworkAddress address)
        {
            try
            {
                Api.Run<RclkResetOutputLogicCommand>()
                    .On(address)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to reset rclk output logic for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Sets the recovered-clock PLL state. OnLinkUp only ever disables it, as part of the 3.5.2
        /// deviation recovery.
        /// </summary>
        private bool rclk_set_pll_state(APhyNetworkAddress address, EnDisStateEnum state)
        {
            try
            {
                Api.Run<RclkSetPllStateCommand>(
                    x =>
                    {
                        x.Init(state);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to set rclk pll state for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// Sets the MSIO AL state for one port on the given chip, with the port cast to byte.
        /// </summary>
        private bool msio_al_set_state(APhyNetworkAddress address, APhyPortEnum port, EnDisStateEnum state)
        {
            try
            {
                Api.Run<MsioSetAlStateCommand>(x => x.Init((byte)port, state))
                    .On(address)
                    .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to set MSIO AL state for {address}.", exc);
            }

            return false;
        }

        /// <summary>
        /// OnLinkUp enables TS checking on the local port first and then on remote Port_0.
        /// </summary>
        private bool msio_set_ts_check_state(APhyNetworkAddress address, APhyPortEnum port, EnDisStateEnum state)
        {
            try
            {
                Api.Run<MsioSetTsCheckStateCommand>(
                    x =>
                    {
                        x.Init(port, state);
                    })
                .On(address)
                .Execute();

                return true;
            }
            catch (Exception exc)
            {
                Logs.Get(Port.Name).Error($"Failed to set MSIO TS check state for {address}.", exc);
            }

            return false;
        }

        #endregion
    }
}
