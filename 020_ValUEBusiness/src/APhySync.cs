/*
 * Keeps one port's device-host sync state machine running on a background task and turns device
 * events into inputs for it. Start checks that the topology and device tree are loaded, resolves
 * the host address and the partner address behind each enabled A-PHY port, queues an APP_BOOTED
 * input and subscribes once to event-manager events for this port. Run then pops inputs from the
 * state machine and handles them until the cancellation token fires. OnEventsReceived clears each
 * device notification, maps it, and exceptions, to signals pushed into the same state machine. It
 * reads Fsm.Local and Fsm.Remotes, which Start fills. Stop cancels and waits up to two seconds for
 * the loop's continuation to report its end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privito.Common.Bytes;
using Privito.Common.Logging;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Common.PubSubEvents;
using ValUE.Common.Logging;

namespace ValUE.Business
  {

  /// <summary>
  /// Long-running ITask service for one port; an instance can be started again after it stops.
  /// </summary>
  public class APhySync : ITask
    {
    #region Construction

    public Port Port { get; }

    public APhyAppApi Api { get; }

    public APhySyncFsm Fsm { get; }

    public Exception Error { get; private set; }



    /// <summary>
    /// Held from a successful Start until the background task's continuation runs, so IsRunning is
    /// true for that whole span and a second Start in between does nothing.
    /// </summary>
    readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
    /// <summary>
    /// Set by the continuation after the loop ends. Being auto-reset, each set releases one Stop
    /// wait.
    /// </summary>
    AutoResetEvent _stopped = new AutoResetEvent( false );
    /// <summary>
    /// The subscription is never removed, so this flag stops a restart from adding a second
    /// handler; events arriving while stopped are dropped by the IsRunning check.
    /// </summary>
    bool _subscribed;



    /// <summary>
    /// Replaced in Start once it has been cancelled, so a restart after Stop gets a live token.
    /// </summary>
    public CancellationTokenSource Cancellation { get; private set; } = new CancellationTokenSource();



    /// <summary>
    /// Only builds the API and state machine for the port; nothing runs until Start.
    /// </summary>
    public APhySync( Port port )
    {
      Port = port;
      Api  = Port.CreateAPhyApi();
      Fsm  = new APhySyncFsm( Port );
    }


    #endregion


    #region Task


    public bool IsRunning => _runningGuard.IsLocked;


    public void Start()
    {
      if (_runningGuard.TryLock())
      {
        // Stop leaves the source cancelled; reusing it would make Run throw on its first check.
        if (Cancellation.IsCancellationRequested)
        {
          Cancellation = new CancellationTokenSource();
        }

        try
        {
          if (!Port.APhyTopology.IsLoaded)
          {
            throw new Exception( "Can not start A-PHY sync: topology is not loaded." );
          }

          if (!Port.APhyDeviceTree.IsLoaded)
          {
            throw new Exception( "Can not start A-PHY sync: device tree is not loaded." );
          }

          // Must be set before ResolveRemoteConnections, which logs it, and before the boot input
          // that carries it.
          Fsm.Local = Port.APhyTopology.ResolveAddress( CyletraProcIdEnum.Host );

          ResolveRemoteConnections();

          Fsm.PushInput( SyncFsmSignalEnum.APP_BOOTED, Fsm.Local );

          if (!_subscribed)
          {
            EventAggregator.Subscribe<APhyEventManagerEventsReceivedEvent>( e => e.Port == Port, OnEventsReceived );
            _subscribed = true;
          }
        }
        catch
        {
          // Releases the guard so a later Start can retry after the topology or device tree loads;
          // the exception still reaches the caller.
          _runningGuard.Unlock();

          throw;
        }

        // A cancellation exception is the normal stop path and leaves Error unchanged; any other
        // exception is kept in Error, so the task itself always completes without fault.
        Task.Run( () =>
                  {
                  this.LogStarted();

                  try { Run(); }
                  catch (OperationCanceledException)
                    {
                    this.LogStopped();
                    return;
                    }
                  catch (Exception ex)
                    {
                    this.LogFailed( ex );
                    Error = ex;
                    return;
                    }

                  this.LogCompleted();
                  } )
          .ContinueWith( task =>
                         {
                           // The continuation has no options, so it runs however the loop ended;
                           // the guard is released before _stopped is set.
                           _runningGuard.Unlock();

                           // signal that task ended
                           _stopped.Set();

                           // update UI
                           (this as ITask)?.OnProgressChanged?.Invoke( this );
                         } );
      }
    }


    /// <summary>
    /// Loops until an exception leaves it. The 500 ms timeout bounds each wait, so the cancellation
    /// check at the top comes round even when no input arrives.
    /// </summary>
    public void Run()
    {
      while (true)
      {
        Cancellation.Token.ThrowIfCancellationRequested();

        if (Fsm.PopInput( out var input, timeoutMs: 500, token: Cancellation.Token ))
        {
          Fsm.HandleInput( input );
        }
      }
    }


    /// <summary>
    /// A timed-out wait is only logged; the loop may still be running when Stop returns.
    /// </summary>
    public void Stop()
    {
      Cancellation.Cancel();

      // sync thread should stop as soon as possible
      if (!_stopped.WaitOne( 2000 ))
      {
        Logs.Get(Port.Name).Debug( format => format( "Failed to stop APhySync {0} thread.", Port.Name ) );
      }
    }


    /// <summary>
    /// Queues APP_BOOTED for the host address resolved by the last Start.
    /// </summary>
    public void PushBoot()
    {
      Fsm.PushInput( SyncFsmSignalEnum.APP_BOOTED, Fsm.Local );
    }


    public void PushReset()
    {
      Fsm.PUSH_RESET( Fsm.Local );
    }


    #endregion

    /// <summary>
    /// Rebuilds the map from each enabled local A-PHY port to the network address of the device on
    /// its far side. Disabled ports get no entry, so later link-lost notifications for them are
    /// logged as unexpected. Add throws if two enabled port nodes share an id.
    /// </summary>
    void ResolveRemoteConnections()
    {
      Fsm.Remotes.Clear();

      foreach (var portNode in Port.APhyDeviceTree.Va7044_Node.APhyPorts)
      {
        var localPort = (APhyPortEnum)portNode.Id;

        if (portNode.Enabled)
        {
          var remoteProcess = Port.APhyDeviceTree.GetVa7031DeviceTypeByPortHandle( portNode.PartnerPhandle ).MapToProcess();
          var remote = Port.APhyTopology.ResolveAddress(remoteProcess);

          Fsm.Remotes.Add( localPort, remote );

          Logs.Get(Port.Name).Info( $"A-PHY connection resolved: '{Fsm.Local.Process}':'{localPort}' <=> '{remoteProcess}'" );
        }
      }
    }


    #region Event handling


    /// <summary>
    /// Ignores batches while not running; events for other ports never arrive because the
    /// subscription filters on Port.
    /// </summary>
    void OnEventsReceived( APhyEventManagerEventsReceivedEvent e )
    {
      if (!IsRunning)
      {
        return;
      }

      this.LogAction( $"received {e.Events.Length} event(s)" );

      foreach (var @event in e.Events)
      {
        // Messages of any other header type are skipped without a log entry.
        if (@event.Message.Header.Type == AppMsgTypeEnum.VA70xx_APP_METHOD_TYPE_NOTIFICATION)
        {
          var src = new APhyNetworkAddress( @event.Process, @event.Message.Header.Device );
          var id = (Va70xxEventEnum)@event.Message.Header.PayloadId;

          switch (id)
          {
            case Va70xxEventEnum.VA70xx_EVENT_NOTIFICATION:
            {
            var notification = new NotificationEvent { Data = @event.Message.Payload };

            // Note: clear received notification
            TryClearNotification( @event.Process, notification );

            switch (notification.BlockId)
            {
              case BLOCK_ID_Enum.BLK_ID_CYLETRA_CTRL:
              {
                var signal = SyncFsmSignalEnum.NOP;

                // Only the low byte of the bitmap is read as the notification id.
                var type = (MNG_NOTIFICATION_ID_Enum)(byte)notification.Bitmap;

                switch (type)
                {
                  case MNG_NOTIFICATION_ID_Enum.MSG_DEVICE_BOOTED:
                    if (@event.Process.IsVa7044())
                    {
                    signal = SyncFsmSignalEnum.DEVICE_BOOTED;
                    }
                    break;

                  case MNG_NOTIFICATION_ID_Enum.MSG_DEVICE_ABORTED:
                    if (@event.Process.IsVa7044())
                    {
                    signal = SyncFsmSignalEnum.DEVICE_ABORTED;
                    }
                    break;

                  case MNG_NOTIFICATION_ID_Enum.MSG_FW_ERROR:
                    signal = HandleFwErrorNotification( src );
                    break;

                  default:
                    break;
                }

                // NOP marks a notification that needs no action, such as a boot or abort from a
                // process other than the VA7044.
                if (signal != SyncFsmSignalEnum.NOP)
                {
                  Logs.Get(Port.Name).Info( $"Notification {src.Process}:{notification.BlockId}:{type} => {signal}" );

                  Fsm.PushInput( signal, src );
                }

                break;
              }

              case BLOCK_ID_Enum.BLK_ID_APHY_MNG:
              {
                // LINK_LOST is pushed with the remote address mapped to the interface number, not
                // with the sender's address.
                var type = (APhyNofiticationBitmaskEnum)(int)notification.Bitmap;

                if (@event.Process.IsVa7044())
                {
                  // A-PHY link lost
                  if (type.HasFlag( APhyNofiticationBitmaskEnum.APHY_IFACE_RCVD_EVENTS_3_CLOCK_DROP ))
                  {
                    var port = (APhyPortEnum)(byte)notification.InterfaceNumber;
                    if (Fsm.Remotes.TryGetValue( port, out var remote ))
                    {
                      var signal = SyncFsmSignalEnum.LINK_LOST;
                      Logs.Get(Port.Name).Info( $"Notification {src.Process}:{notification.BlockId}:{type} => {signal}" );
                      Fsm.PushInput( signal, remote );
                    }
                    else
                    {
                      Logs.Get(Port.Name).Error( $"Notification {src.Process}:{notification.BlockId}:{type} has unexpected A-Phy port {port}" );
                    }
                  }
                }

                break;
              }

              case BLOCK_ID_Enum.BLK_ID_ARM_CPU_RCLK_CTRL:
              {
                if (!@event.Process.IsVa7031())
                {
                  break;
                }

                // Only RCLK_FREQUENCY_UNLOCKED is acted on; other bits in the low byte are ignored
                // here.
                var type = (Rclk7031NotificationBitmaskEnum)(byte)notification.Bitmap;

                if (type.HasFlag( Rclk7031NotificationBitmaskEnum.RCLK_FREQUENCY_UNLOCKED ))
                {
                  var signal = SyncFsmSignalEnum.APHY_CLOCK_LOST;
                  Logs.Get(Port.Name).Info( $"Notification {src.Process}:{notification.BlockId}:{notification.InterfaceNumber}:{type} => {signal}" );
                  Fsm.PushInput( signal, src );
                }

                break;
              }

              default:
                Logs.Get(Port.Name).Info( $"Notification {src.Process}:{notification.BlockId}:{notification.InterfaceNumber}:{notification.Bitmap:X8} ignored" );
                break;
            }

            break;
            }

            case Va70xxEventEnum.VA70xx_EVENT_EXCEPTION:
            {
            CyletraAppErrorSeverityEnum exception = default;

            // A 1-byte payload is read as one byte and a 4-byte payload through ByteConverter; any
            // other length leaves the enum's default value.
            switch (@event.Message.Payload.Length)
            {
              case 1:
                exception = (CyletraAppErrorSeverityEnum)@event.Message.Payload[0];
                break;

              case 4:
                exception = (CyletraAppErrorSeverityEnum)ByteConverter.ToUInt32( @event.Message.Payload.Take( 4 ).ToArray() );
                break;
            }

            if (exception == CyletraAppErrorSeverityEnum.CYLETRA_ERR_CRITICAL ||
                exception == CyletraAppErrorSeverityEnum.CYLETRA_ERR_MAJOR)
            {
              var signal = SyncFsmSignalEnum.DEVICE_RESETTING;

              Logs.Get(Port.Name).Warn( $"Event {src.Process}:{id}:{exception} => {signal}" );

              Fsm.PushInput( signal, src );
            }
            else
            {
              Logs.Get(Port.Name).Warn( $"Event {src.Process}:{id}:{exception} ignored" );
            }

            break;
            }

            case Va70xxEventEnum.VA70xx_EVENT_RESET:
            {
            // Reset events push no signal; they only mark the controller status as lost, on the
            // port for the Fusa process or on the chip whose address has the sender's process.
            // SingleOrDefault throws if two chips share that process.
            if (@event.Process == CyletraProcIdEnum.Fusa )
            {
            Port.APhyFusaControllerStatusLost = true;
            }
            else
            {
            var chip = Port.Chips.SingleOrDefault( x => ((APhyNetworkAddress)x.Address).Process == @event.Process );

            if (chip != null)
            {
              chip.APhyControllerStatusLost = true;
            }
            }
            break;
            }

            default:
            {
            Logs.Get(Port.Name).Info( $"Event {src.Process}:{id} ignored" );

            break;
            }
            }
            }
      }
    }


    /// <summary>
    /// From app version 3.5.1 the error data is read first: if that read fails the result is
    /// FW_ERROR_NOTIFICATION for any process; if it works, a VA7044 gets DEVICE_RESETTING while the
    /// retry counter is below 2, and other processes get NOP. Older versions give DEVICE_RESETTING
    /// for the VA7044 and NOP otherwise.
    /// </summary>
    SyncFsmSignalEnum HandleFwErrorNotification( APhyNetworkAddress address )
    {
      if (Port.APhyVa7044AppVersion.IsGE( 3, 5, 1 ))
      {
        if (TryGetFwErrorData( address, out var data ))
        {
          Logs.Get(Port.Name).Warn( $"FW Error {address} => " +
                                    $"Id:{data.errorId}, " +
                                    $"EPC:0x{data.exception_EPC:X8}, " +
                                    $"BADVADDR:0x{data.exception_BADVADDR:X8}, " +
                                    $"CAUSE:0x{data.exception_CAUSE:X8}, " +
                                    $"STATUS:0x{data.exception_STATUS:X8}, " +
                                    $"LAST_RA:0x{data.exception_LAST_RA:X8}, " +
                                    $"Counter:{data.fwRetryCounter}" );
        }
        else
        {
          return SyncFsmSignalEnum.FW_ERROR_NOTIFICATION;
        }

        if (address.Process.IsVa7044())
        {
          // Example: counter 2 clears the device's counter and returns FW_ERROR_NOTIFICATION;
          // counter 1 returns DEVICE_RESETTING.
          if (data.fwRetryCounter >= 2)
          {
            try
            {
              Api.Run<ClearFwErrorCounterCommand>().On( address ).Execute();
            }
            catch (Exception ex)
            {
              // A failed clear is only logged; the same signal is returned either way.
              Logs.Get(Port.Name).Error( $"Failed to clear FW error retry counter for {address}.", ex );
            }

            return SyncFsmSignalEnum.FW_ERROR_NOTIFICATION;
          }

          return SyncFsmSignalEnum.DEVICE_RESETTING;
        }
      }
      else if (address.Process.IsVa7044())
      {
        return SyncFsmSignalEnum.DEVICE_RESETTING;
      }

      return SyncFsmSignalEnum.NOP;
    }


    /// <summary>
    /// Acknowledges a notification by sending a clear command with the same block, interface and
    /// bitmap to the sender's resolved address; a failure is logged, not thrown.
    /// </summary>
    void TryClearNotification( CyletraProcIdEnum process, NotificationEvent notification )
    {
      var address = Port.APhyTopology.ResolveAddress( process );

      var block = notification.BlockId;
      var ifNumber = notification.InterfaceNumber;
      var bitmap = notification.Bitmap;

      // Note: don't clear VA70XX_EVENT_NOTIFICATION for clock sceleton, because HOST app
      // expects this event more than once per boot cycle
      if (block == BLOCK_ID_Enum.BLK_ID_ARM_CPU_RCLK_CTRL)
      {
        // Example: a bitmap holding only the unlock flag becomes 0, so no clear command is sent.
        bitmap = bitmap & ~(uint)Rclk7031NotificationBitmaskEnum.RCLK_FREQUENCY_UNLOCKED;

        if (bitmap == 0)
        {
          return;
        }
      }

      try
      {
        Api.Run<NotificationClearCommand>( x => x.Init( (uint)block, ifNumber, bitmap ) ).On( address ).Execute();
      }
      catch (Exception ex)
      {
        Logs.Get(Port.Name).Error( $"Failed to clear notification (block: {block}, ifnumber: {ifNumber}, bitmap: {bitmap:X8}).", ex );
      }
    }


    bool TryGetFwErrorData( APhyNetworkAddress address, out FwErrorData data )
    {
      // On failure the caller gets this default instance with false.
      data = new FwErrorData();

      try
      {
        data = Api.Run<GetFwErrorDataCommand>().On( address ).Execute( x => x.ErrorData );
        return true;
      }
      catch (Exception ex)
      {
        Logs.Get(Port.Name).Error( $"Failed to get FW error data for {address}.", ex );
        return false;
      }
    }
    #endregion


    #region static


    /// <summary>
    /// Support depends only on the port type.
    /// </summary>
    public static bool IsSupported( Port port )
    {
      return port.Type.IsAPhyApp();
    }


    #region ITask


    /// <summary>
    /// Exposes the sync as a service that is always enabled and reports no progress value.
    /// </summary>
    object ITask.Owner => Port;
    string ITask.Name => "Device-Host Sync";
    bool ITask.IsService => true;
    bool ITask.IsEnabled => true;
    bool ITask.IsRunning => IsRunning;
    byte? ITask.Progress => default;
    string ITask.ProgressDetails => default;
    /// <summary>
    /// Invoked by the loop's continuation once the run has ended.
    /// </summary>
    Action<ITask> ITask.OnProgressChanged { get; set; }
    void ITask.Stop() => Stop();


    #endregion

    #endregion
    }

  }
