/*
 * Models one communication port: it wraps an interface with its transports, a shell, a network of
 * discovered units and optional A-PHY helpers (topology, device tree, event manager, synchronizer,
 * share follower, RIF logger), all built in the constructor. Discovery runs through
 * IDiscoverable.Discover under a guard: it loads the A-PHY topology, device tree and sensor data,
 * starts the A-PHY jobs, detects the network and updates Network, then frees the port when it is
 * disconnected, disabled, or empty with nothing left running. Most property setters go through
 * Set, which publishes a PortChangedEvent only on a real change, and some setters then publish a
 * more specific event. A settings subscription marks the device tree as invalidated so that the
 * next load rebuilds it.
 */
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Common.Settings;
using Privito.Abstractions;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.Rif;
using Privito.Communication.Server;
using Privito.Communication.Shells;
using Privito.DeviceTree;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Hif;
using Privito.Helpers;
using Privito.Regs;
using ValUE.Business.Hif;
using ValUE.Common;
using ValUE.Common.Logging;
using ValUE.Common.Settings;

namespace ValUE.Business
{
    /// <summary>
    /// Members of IPortConnection and IDiscoverable are implemented explicitly and forward to the
    /// public properties below.
    /// </summary>
    public class Port : IPortConnection, IDiscoverable, ITaskOwner
    {
        /// <summary>
        /// Holds the last exception from LoadAPhyDeviceTree; each load clears it first, so null
        /// means the latest load succeeded or none has run.
        /// </summary>
        private Exception _aphyDeviceTreeLoadError;
        private ProtocolType _protocol;

        private MacAddress? _loggerBeaconMac;
        private SyncFsmStateEnum _aphySyncState;
        private bool _aphyFusaControllerStatusLost;
        private string _aphyVa7044DriverLibVersion = string.Empty;
        private string _aphyVa7044DriverVersion = string.Empty;
        private APhyAppVersion _aphyVa7031AppVersion = APhyAppVersion.Empty;
        private string _aphyVa7031DriverLibVersion = string.Empty;
        private string _aphyVa7031DriverVersion = string.Empty;

        /// <summary>
        /// Discover takes this guard with TryLock, so two discoveries of the same port never
        /// overlap; a second caller gets an exception instead of waiting.
        /// </summary>
        private ThreadSafeGuard _discoveringGuide = new ThreadSafeGuard();

        /// <summary>
        /// Interface is assigned first because CreateShell, GetDefaultAPhyAppTopology and
        /// GetDefaultDeviceTree all read it, and Shell is created before the device tree because
        /// the remote-socket device tree is built on Shell. A non-null dt replaces the default
        /// device tree.
        /// </summary>
        public Port(IInterface @interface, string description = null, IDeviceTree dt = null)
        {
            Interface = @interface;
            Transports = TransportHub.GetOrCreate(@interface);
            Shell = CreateShell();
            Connection = new PortConnection(this);
            Network = new Network(this);
            Description = description;
            // Only UART ports get a RIF logger; on every other type it is null, so callers reach
            // it with null-conditional access.
            RifLogger = @interface.Type == InterfaceType.Uart ? new RifLogger(this) : null;
            APhyTopology = GetDefaultAPhyAppTopology();
            APhyDeviceTree = new APhyDeviceTree(dt ?? GetDefaultDeviceTree(), null, true);
            APhyEventManager = APhyEventManager.IsSupported(this) ? new APhyEventManager(this) : null;
            APhySync = ValUE.Business.APhySync.IsSupported(this) ? new APhySync(this) : null;
            ShareFollower = ValUE.Business.ShareFollower.IsSupported(this) ? new ShareFollower(this) : null;

            // Either ACMP address setting only sets a flag here; the tree is rebuilt lazily on the
            // next LoadAPhyDeviceTree, not on the settings thread.
            PubSubEvents.EventAggregator.Subscribe<SettingChangedEvent>(x => x.Name == nameof(ValUESettings.APhyAcmpAddressSource) || x.Name == nameof(ValUESettings.APhyAcmpCustomAddresses),
                x => { APhyDeviceTreeInvalidated = true; });
        }

        IInterface IPortConnection.Interface => Interface;
        ProtocolType IPortConnection.Protocol => Protocol;
        TransportHub IPortConnection.Transports => Transports;
        string IDiscoverable.PortName => Name;
        string IDiscoverable.Name => $"Port {Name}";
        public IEnumerable<IDiscoverable> Children => Units;
        /// <summary>
        /// Discovery is refused while an I2C port is in sleep mode or while any unit holds a chip
        /// that is being flash-programmed.
        /// </summary>
        bool IDiscoverable.CanDiscover
        {
            get
            {
                // ATTENTION: Develop if forgot to set 'sleep;' command after erase/program
                if (Protocol.IsI2c() && ValUEEnv.IsSleepMode)
                    return false;

                // Don't do real discovery for any Flash Program chips
                if (HasProgrammingChips)
                    return false;

                return true;
            }
        }

        public IInterface Interface { get; }
        public TransportHub Transports { get; }
        public Privito.Communication.Shells.IShell Shell { get; }
        public PortConnection Connection { get; }
        public Network Network { get; }
        public string Description { get; }
        public bool IsEmpty => Network.IsEmpty;
        /// <summary>
        /// An empty port is still shown when the setting asks for it, when it has received a logger
        /// beacon MAC, or when it is an A-PHY app port.
        /// </summary>
        public bool ShowIfEmpty => ValUESettings.ShowEmptyPorts || LoggerBeaconMac != null || Type.IsAPhyApp();
        public PortContainer Container { get; set; }

        public RifLogger RifLogger { get; }
        /// <summary>
        /// Evaluates to false when the port has no RIF logger.
        /// </summary>
        public bool RifLoggerIsSupported { get => RifLogger?.IsSupported == true; }

        public IAPhyAppTopology APhyTopology { get; }
        public APhyDeviceTree APhyDeviceTree { get; }
        public bool APhyDeviceTreeInvalidated { get; set; }
        public Exception APhyDeviceTreeLoadError 
        {
            get => _aphyDeviceTreeLoadError;
            set => Set(ref _aphyDeviceTreeLoadError, value);
        }
        public bool APhyDeviceTreeLoadFailed => APhyDeviceTreeLoadError != null;
        /// <summary>
        /// Authentication failures are told apart by the SSH library's exception type, so an SSH
        /// password problem can be reported separately from other load errors.
        /// </summary>
        public bool APhyDeviceTreeAuthFailed => APhyDeviceTreeLoadError is SshAuthenticationException;
        public string APhyDeviceTreeLoadErrorMessage => APhyDeviceTreeLoadError?.Message;

        public APhyEventManager APhyEventManager { get; }
        /// <summary>
        /// Runs the static support check on each read instead of testing whether the constructor
        /// created an event manager.
        /// </summary>
        public bool APhyEventManagerIsSupported => APhyEventManager.IsSupported(this);

        public APhySync APhySync { get; }
        
        /// <summary>
        /// Copies the monitors into an array, so callers get a snapshot of the links as they are at
        /// the moment of reading.
        /// </summary>
        public IEnumerable<ValUE.Business.APhyBistMonitor> APhyBistMonitors => Network.APhyLinks.SelectMany(x => x.APhyBistMonitors).ToArray();

        public InterfaceType Type => Interface.Type;
        public string Name => Interface.Name;
        /// <summary>
        /// For server and share definitions the remote port name is used, otherwise the local Name;
        /// Alias below follows the same rule but falls back to Interface.Alias.
        /// </summary>
        public string LocalName => Interface.Definition is ServerPortName srvDef1 ? srvDef1.RemotePort : Interface.Definition is SharePortName shareDef1 ? shareDef1.RemotePort : Name;
        public string Alias => Interface.Definition is ServerPortName srvDef2 ? srvDef2.RemotePort : (Interface.Definition is SharePortName shareDef2 ? shareDef2.RemotePort : Interface.Alias);
        public TopologyVariant TopologyVariant => TopologyVariantResolver.Resolve(Units.ToList());
        public bool IsLocal => Interface.Definition.IsLocal;
        public bool IsLocalUart => Interface.Definition.IsLocal && Interface.Type == InterfaceType.Uart;
        public bool IsServer => Interface.Definition.IsServer;
        public bool IsShare => Interface.Definition.IsShare;
        /// <summary>
        /// A port with no Container counts as disconnected, and Discover then frees it.
        /// </summary>
        public bool IsConnected => (Container?.IsEnabled == true);
        public bool IsDisconnected => !IsConnected;
        public bool IsEnabled => !IsDisabled;
        /// <summary>
        /// Only local UART definitions can be disabled, when their port number appears in the
        /// ExcludedComPorts setting.
        /// </summary>
        public bool IsDisabled => IsLocal && Interface.Definition is UartPortName uartDef && ValUESettings.ExcludedComPorts.Contains((uint)uartDef.Number);
        public bool IsAcmpOverTerminal => Interface.Definition is AcmpOverTerminalAPhyHostPortName;
        
        /// <summary>
        /// The setter does nothing when the value is unchanged. It publishes
        /// PortProtocolChangedEvent before resetting flash data, and switching to Share replaces
        /// every chip's Flash with an empty FlashInfo for its family.
        /// </summary>
        public ProtocolType Protocol
        {
            get => _protocol;
            set
            {
                if (_protocol != value)
                {
                    var oldProtocol = _protocol;
                    var newProtocol = value;
                    _protocol = value;

                    PubSubEvents.EventAggregator.Publish(new PortProtocolChangedEvent(this));

                    if (newProtocol == ProtocolType.Share)
                    {
                        foreach (var chip in Units.SelectMany(x => x.Chips))
                            chip.Flash = FlashInfo.Empty(chip.Family);
                    }

                    if (ValUESettings.DiscoveryLogging)
                    {
                        Logs.Get(Name).Info($"Port {Name}: protocol changed from {oldProtocol} to {newProtocol}");
                    }
                }
            }
        }

        public ITransport ActiveTransport => this.GetTransport(Protocol);

        /// <summary>
        /// Yields an empty sequence instead of null when the network has no unit list.
        /// </summary>
        public IEnumerable<Unit> Units => Network.Units ?? Enumerable.Empty<Unit>();
        /// <summary>
        /// Builds a new collection from all units' chips on each read.
        /// </summary>
        public ChipCollection Chips => new ChipCollection(Units.SelectMany(x => x.Chips));
        public bool HasProgrammingChips => Units.Any(x => x.HasProgrammingChips);
        public bool HasFastBurningChips => Units.Any(x => x.HasFastBurningChips);
        public bool HasRunningMonitoring => Units.Any(x => x.HasRunningMonitoring);
        /// <summary>
        /// Only top-level chips count, so a VS3 chip below another chip does not make this a VS3k
        /// setup.
        /// </summary>
        public bool IsVs3kSetup => Units.SelectMany(x => x.Chips).Where(x => x.IsTopLevel).Any(x => x.Family == ChipFamily.VS3);
        public bool SupportsCableDiagnostics => Units.SelectMany(x => x.Chips).Any(x => x.Family.SupportsCableDiagnostics());
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a VS3 chip qualifies on any firmware while VS4
        /// needs firmware 0.8.0 or later, for example VS4 on 0.7.x yields false. The port must also
        /// use the Logger protocol and the local chip must be in neither wait state.
        /// </summary>
        public bool CanHaveExternalLoggerPort
        {
            get
            {
                var chip = Network.GetLocalChip();
                if (chip == null)
                    return false;

                if (Protocol == ProtocolType.Logger)
                {
                    if (chip.Family == ChipFamily.VS3 ||
                        chip.Family == ChipFamily.VS4 && chip.Firmware.Version.IsGE(00, 08, 00))
                    {
                        return !chip.IsWaitState && !chip.IsWaitForHost;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Set publishes the generic PortChangedEvent first, and the beacon-specific event follows
        /// only when the value actually changed.
        /// </summary>
        public MacAddress? LoggerBeaconMac
        {
            get => _loggerBeaconMac;
            set
            {
                if (Set(ref _loggerBeaconMac, value))
                    PubSubEvents.EventAggregator.Publish(new PortLoggerBeaconMacChangedEvent(this));
            }
        }

        /// <summary>
        /// Same pattern as LoggerBeaconMac: the generic change event comes first, then the
        /// sync-state event, both only on a change.
        /// </summary>
        public SyncFsmStateEnum APhySyncState
        {
            get => _aphySyncState;
            set {
                if (Set(ref _aphySyncState, value))
                    PubSubEvents.EventAggregator.Publish(new PortAPhySyncStateChangedEvent(this));
            }
        }
        public bool APhyFusaControllerStatusLost
        {
            get => _aphyFusaControllerStatusLost;
            set => Set(ref _aphyFusaControllerStatusLost, value);
        }
        /// <summary>
        /// The B0 variant requires an A-PHY app port whose VA7044 app version is at least 2.0.0;
        /// multi-client below needs at least 2.0.9.
        /// </summary>
        public bool IsAPhyAppB0 =>
            Type.IsAPhyApp() && APhyVa7044AppVersion.IsGE(2, 0, 0);
        public bool IsAPhySyncIdleState =>
            APhySyncState == SyncFsmStateEnum.Idle;
        public bool IsAPhySyncErrorState =>
            APhySyncState == SyncFsmStateEnum.Error;
        /// <summary>
        /// Any sync state that is neither Idle nor Error counts as interim.
        /// </summary>
        public bool IsAPhySyncInterimState =>
            !IsAPhySyncIdleState && !IsAPhySyncErrorState;
        public bool IsAPhyAppMultiClient =>
            APhyVa7044AppVersion.IsGE(2, 0, 9);
        public bool IsAPhyAppMultiCluster => APhyVa7044AppVersion.IsMultiCluster();

        /// <summary>
        /// Reads and writes the topology directly without Set, so a change here publishes no
        /// PortChangedEvent.
        /// </summary>
        public APhyAppVersion APhyVa7044AppVersion
        {
            get => APhyTopology.Va7044AppVersion;
            set => APhyTopology.Va7044AppVersion = value;
        }
        public string APhyVa7044DriverLibVersion
        {
            get => _aphyVa7044DriverLibVersion;
            set => Set(ref _aphyVa7044DriverLibVersion, value);
        }
        public string APhyVa7044DriverVersion
        {
            get => _aphyVa7044DriverVersion;
            set => Set(ref _aphyVa7044DriverVersion, value);
        }
        public APhyAppVersion APhyVa7031AppVersion
        {
            get => _aphyVa7031AppVersion;
            set => Set(ref _aphyVa7031AppVersion, value);
        }
        public string APhyVa7031DriverLibVersion
        {
            get => _aphyVa7031DriverLibVersion;
            set => Set(ref _aphyVa7031DriverLibVersion, value);
        }
        public string APhyVa7031DriverVersion
        {
            get => _aphyVa7031DriverVersion;
            set => Set(ref _aphyVa7031DriverVersion, value);
        }

        /// <summary>
        /// Uses the local chip's unique ID bytes as a MAC and returns the sibling port in the same
        /// container whose beacon MAC matches. It returns null when there is no container, no local
        /// chip or no match.
        /// </summary>
        public Port FindExternalLoggerPort()
        {
            var devices = Container;
            if (devices == null)
                return null;

            var uRifId = Network.GetLocalChip()?.UniqueChipId;
            if (uRifId == null)
                return null;

            var mac = new MacAddress(uRifId.Bytes);
            return devices.Ports.FirstOrDefault(x => x.LoggerBeaconMac == mac);
        }

        /// <summary>
        /// Candidate ports are enabled, empty UART ports in the same container, so each has a RIF
        /// logger. The query is lazy and is evaluated again by the foreach. When sending the beacon
        /// init command to the local chip fails, only a warning is logged and beacon mode still
        /// starts on the candidates.
        /// </summary>
        public void DiscoverExternalLoggerPort()
        {
            var devices = Container;
            if (devices == null)
                return;

            var emptyRs3Ports = devices.Ports.Where(x =>
                x.Type == InterfaceType.Uart &&
                x.IsEnabled && x.IsEmpty);
            if (emptyRs3Ports.Any())
            {
                var hifApi = new Privito.Communication.Hif.HifApi(this.GetActiveTransport());
                try
                {
                    hifApi.Set<LoggerBeaconLeaf>(x => x.Init(20))
                        .On(Network.GetLocalChip())
                        .Execute();

                    Logs.Get(Name).Info("Logger port discovery initiated.");
                }
                catch (Exception ex)
                {
                    Logs.Get(Name).Warn("Failed to initiate Logger port discovery.", ex);
                }

                foreach (var port in emptyRs3Ports)
                    port.RifLogger.StartLoggerBeaconMode(10);
            }
        }

        /// <summary>
        /// Tasks are stopped first, then exactly one release path runs: close the server client,
        /// close the A-PHY app clients, or pause RIF and close the interface. An A-PHY app port
        /// whose topology is not loaded takes the last path.
        /// </summary>
        public void Free()
        {
            this.StopTasks();

            if (Interface.Definition is ServerPortName serverPortDef)
            {
                ServerClients.CloseClient(serverPortDef.Uri);
            }
            else if (Interface.Type.IsAPhyApp() && APhyTopology.IsLoaded)
            {
                var api = Transports.CreateAPhyApi();
                foreach (var processId in APhyTopology.GetRunningProcesses())
                {
                    try
                    {
                        // The FuSa controller process is sent to the fixed FuSa address instead of
                        // an address resolved through the topology; a failure for one process is
                        // logged and the loop goes on to the next.
                        var address = processId == CyletraProcIdEnum.MlSoraFusaController ? APhyNetworkAddress.FuSa : APhyTopology.ResolveAddress(processId);
                        api.RunCommand(address, HostCmdEnum.Closeclient);
                    }
                    catch (Exception ex)
                    {
                        Logs.Default.Error("Closing A-PHY app client failed.", ex);
                    }
                }
            }
            else
            {
                RifTransport.TryPause(Interface);
                InterfaceFactory.Instance.CloseInterface(Name);
            }
        }

        public void UpdateConnectionChips()
        {
            Connection.Chips.Sync(Connection, Chips);
        }

        /// <summary>
        /// Returns true only when the stored value changed. CallerMemberName makes the published
        /// event carry the name of the calling property, and callers use the return value to
        /// publish their specific event after this generic one.
        /// </summary>
        private bool Set<T>(ref T storage, T value, [CallerMemberName] string property = null)
        {
            if (storage == null && value == null)
                return false;

            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            PubSubEvents.EventAggregator.Publish(new PortChangedEvent(this, property));
            return true;
        }

        #region ShareFollower
        public ShareFollower ShareFollower { get; }
        /// <summary>
        /// Both flags are false when there is no ShareFollower; SharingUri, StartSharing and
        /// StopSharing below need one, and it exists only if support was detected at construction.
        /// </summary>
        public bool CanStartSharing { get => ShareFollower?.IsRunning == false; }
        public bool IsSharing => ShareFollower?.IsRunning == true;

        public Privito.Communication.Sharing.ShareUri SharingUri => ShareFollower.Uri;

        public void StartSharing()
        {
            ShareFollower.Start();
        }

        public void StopSharing()
        {
            ShareFollower.Stop();
        }
        #endregion

        /// <summary>
        /// Skipped for ports that are not A-PHY apps and while the shell still expects a password.
        /// </summary>
        public void LoadAPhyTopology()
        {
            if (Interface.Type.IsAPhyApp() && !Shell.IsPasswordExpected)
                APhyTopology.Load();
        }

        /// <summary>
        /// A state event is published before and after loading, so observers can see the load start
        /// and end. The invalidated flag is cleared only after Init succeeds, so a failed rebuild
        /// is retried on the next call. The topology is reached with null-conditional access
        /// because ACMP ports have none. Errors are stored, then rethrown wrapped after the final
        /// event.
        /// </summary>
        public void LoadAPhyDeviceTree()
        {
            if (Interface.Type.IsAPhyAppOrAcmp())
            {
                APhyDeviceTreeLoadError = null;
                PubSubEvents.EventAggregator.Publish(new PortAPhyDeviceTreeStateChangedEvent(this));
                try
                {
                    if (APhyDeviceTreeInvalidated)
                    {
                        var deviceTree = GetDefaultDeviceTree();
                        APhyDeviceTree.Init(deviceTree, APhyTopology?.Cluster, true);

                        APhyDeviceTreeInvalidated = false;
                    }

                    APhyDeviceTree.Load(APhyTopology?.Cluster);
                }
                catch (Exception ex)
                {
                    APhyDeviceTreeLoadError = ex;
                }
                finally
                {
                    PubSubEvents.EventAggregator.Publish(new PortAPhyDeviceTreeStateChangedEvent(this));
                }

                if (APhyDeviceTreeLoadError != null)
                    throw new Exception("Failed to load A-PHY device tree.", APhyDeviceTreeLoadError);
            }
        }

        /// <summary>
        /// Runs only on a Linux shell and when the device tree names an I2C bus; otherwise no
        /// sensor data is set.
        /// </summary>
        private void LoadAPhySensorsData()
        {
            if (Interface.Definition.Interface.IsAPhyAppOrAcmp() &&
                Shell.Platform == ShellPlatform.Linux)
            {
                var i2cBus = APhyDeviceTree.I2cBus;
                if (!i2cBus.HasValue)
                    return;

                // The glob matches every device directory on the bus with four characters after
                // the bus number, and awk prints each name file's path followed by its first line.
                var cmd = $"ls -l /sys/class/i2c-dev/i2c-{i2cBus}/device/{i2cBus}-????/name | awk '{{getline line<$9;print $9 \" \" line}}'";
                Privito.Helpers.Log.Get(Name).Info(cmd);

                string stdout;
                string stderr;
                // A non-zero exit status throws, which makes Discover stop before network
                // detection.
                var status = Shell.Execute(cmd, out stdout, out stderr);
                if (status != 0)
                    throw new Exception($"Failed to get sensors data. Exit status: {status}. Error: {stderr}.");

                var sensorsData = new Dictionary<byte, string>();
                var lines = stdout.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    var tokens = line.Split(" ".ToCharArray());
                    // Splitting the path on '/' and taking segment 5, then the part after '-',
                    // parsed as hex, gives the address; for example
                    // "/sys/class/i2c-dev/i2c-3/device/3-0048/name" gives "3-0048", then "0048",
                    // which is 0x48. A repeated address makes Dictionary.Add throw, and a sensor
                    // name with spaces keeps only its first word.
                    var address = Convert.ToByte(tokens[0].Split("//".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[5].Split("-".ToCharArray())[1], 16);
                    var sensorName = tokens[1];
                    sensorsData.Add(address, sensorName);
                }
                APhyDeviceTree.SensorsData = sensorsData;
            }
        }

        /// <summary>
        /// The event manager starts on any port that has one, but the synchronizer is never started
        /// on demo ports; StopAPhyJobs stops them in reverse order.
        /// </summary>
        public void StartAPhyJobs()
        {
            APhyEventManager?.Start();
            if (!ValUEDemosWrapper.IsDemoPort(Name))
                APhySync?.Start();
        }

        public void StopAPhyJobs()
        {
            APhySync?.Stop();
            APhyEventManager?.Cancel();
        }

        /// <summary>
        /// The cast requires an A-PHY app definition and throws otherwise. The password is stored
        /// in the remote manager and applied to the shell, then a change event with no property
        /// name is published.
        /// </summary>
        public void SetAPhyRemotePassword(string password, bool savePassword)
        {
            APhyRemoteManager.Instance.SetPassword((APhyAppPortName)Interface.Definition, password, savePassword);
            Shell.SetPassword(password);

            PubSubEvents.EventAggregator.Publish(new PortChangedEvent(this, null));
        }

        /// <summary>
        /// LoadAPhyDeviceTree and LoadAPhySensorsData can throw, which skips network detection and
        /// the cleanup; the finally still releases the guard. A null detection result clears the
        /// network via NetworkInfo.Empty.
        /// </summary>
        void IDiscoverable.Discover()
        {
            if (_discoveringGuide.TryLock())
            {
                try
                {
                    LoadAPhyTopology();
                    LoadAPhyDeviceTree();
                    LoadAPhySensorsData();
                    StartAPhyJobs();

                    var networkInfo = DetectNetwork();
                    Network.Update(networkInfo ?? NetworkInfo.Empty);

                    // Disconnected or disabled ports are freed. Empty ports stay open only while
                    // the RIF logger or the A-PHY synchronizer is running, and the RIF transport
                    // is unpaused for the logger.
                    if (IsDisconnected || IsDisabled)
                    {
                        Free();
                    }
                    else if (IsEmpty)
                    {
                        if (RifLogger?.IsRunning == true)
                        {
                            RifTransport.TryUnpause(Interface);

                            Logs.Get(Name).Info($"Port will stay open because RIF Logger is running.");
                        }
                        else if (APhySync?.IsRunning == true)
                        {
                            // intended
                        }
                        else
                        {
                            Free();
                        }
                    }
                }
                finally
                {
                    _discoveringGuide.Unlock();
                }
            }
            else
            {
                throw new InvalidOperationException("Port is already under discovery.");
            }
        }

        /// <summary>
        /// Returns null for disconnected or disabled ports. Demo ports use demo data when available
        /// and otherwise fall through to real discovery, which gets the firmware of the local chip
        /// found by the previous discovery, or null.
        /// </summary>
        private NetworkInfo DetectNetwork()
        {
            if (IsDisconnected || IsDisabled)
                return null;

            if (ValUEDemosWrapper.IsDemoPort(Name))
            {
                var info = ValUEDemosWrapper.DetectNetwork(Name);
                if (info != null)
                    return info;
            }

            var discoverer = new PortDiscoverer(this, APhyDeviceTree, APhyTopology);
            return discoverer.Discover(Network.GetLocalChip()?.Firmware);
        }

        /// <summary>
        /// A remote-socket A-PHY app port gets an SSH shell with the stored password; every other
        /// port gets a local Bash or Cmd shell, chosen by operating system.
        /// </summary>
        private IShell CreateShell()
        {
            if (Interface.Definition is APhyAppPortName apd && apd.IsSocketRemote)
            {
                var password = APhyRemoteManager.Instance.GetPassword(apd);
                return new SshShell(apd.Host, apd.User, password);
            }
            else
            {
                return ValUEEnv.IsLinux
                    ? (IShell)new BashShell()
                    : new CmdShell();
            }
        }

        /// <summary>
        /// Yields null for any definition that is not an A-PHY app, which is why ACMP ports have no
        /// topology.
        /// </summary>
        private IAPhyAppTopology GetDefaultAPhyAppTopology()
        {
            if (!(Interface.Definition is APhyAppPortName apd))
                return null;

            if (ValUEDemosWrapper.IsDemoPort(Name))
            {
                var topology = ValUEDemosWrapper.GetAPhyAppTopology(Name);
                if (topology != null)
                    return topology;
            }

            return new APhyAppTopology(apd);
        }

        /// <summary>
        /// Order of choice: demo tree, SSH-backed tree for remote sockets, file system for local
        /// A-PHY apps, settings-based tree for ACMP; anything else gets the empty tree.
        /// </summary>
        private IDeviceTree GetDefaultDeviceTree()
        {
            if (ValUEDemosWrapper.IsDemoPort(Name))
            {
                var deviceTree = ValUEDemosWrapper.GetDeviceTree(Name);
                if (deviceTree != null)
                    return deviceTree;
            }

            IDeviceTree dt = DeviceTrees.Empty;
            if (Interface.Definition is APhyAppPortName pa1 && pa1.IsSocketRemote)
            {
                dt = new DtcDeviceTree(Shell);
            }
            else if (Interface.Type.IsAPhyApp())
            {
                dt = DeviceTrees.FileSystem;
            }
            else if (Interface.Type.IsAcmp())
            {
                // APhySettingsDeviceTree reads the custom addresses from DiscoveringOptions: the
                // VA7044 first, then up to four VA7031s (a missing one is left out of the tree).
                var addresses = ValUESettings.APhyAcmpCustomAddresses.Select(x => (byte?)x).Concat(new byte?[4]).ToArray();
                // Four nulls are appended so indices 1 to 4 always exist: custom addresses [a, b]
                // give VA7044 = a, VA7031_0 = b and the rest null. The list must hold at least one
                // address, because .Value on a null first entry throws.
                DiscoveringOptions.AcmpAddressVa7044 = addresses[0].Value;
                DiscoveringOptions.AcmpAddressVa7031_0 = addresses[1];
                DiscoveringOptions.AcmpAddressVa7031_1 = addresses[2];
                DiscoveringOptions.AcmpAddressVa7031_2 = addresses[3];
                DiscoveringOptions.AcmpAddressVa7031_3 = addresses[4];
                if (ValUEEnv.IsWin)
                {
                    dt = new APhySettingsDeviceTree();
                }
                else if (ValUEEnv.IsLinux)
                {
                    // On Linux a Manual address source reads the tree from the file system; any
                    // other source uses the settings tree, which Windows always uses.
                    dt = ValUESettings.APhyAcmpAddressSource != APhyAcmpAddressSource.Manual
                        ? (IDeviceTree)new APhySettingsDeviceTree()
                        : (IDeviceTree)DeviceTrees.FileSystem;
                }
            }
            return dt;
        }

        /// <summary>
        /// The sequence is lazy: the RIF logger appears only when supported, and BIST monitors come
        /// from the network links at enumeration time.
        /// </summary>
        public IEnumerable<ITask> Tasks
        {
            get
            {
                // RIF Logger
                if (RifLogger?.IsSupported == true)
                    yield return RifLogger;

                // Share Follower
                if (ShareFollower != null)
                    yield return ShareFollower;

                // APhy Synchronizer
                if (APhySync != null)
                    yield return APhySync;

                // APhy BIST monitors
                foreach (var item in APhyBistMonitors)
                    yield return item;
            }
        }

        /// <summary>
        /// Task ownership goes down to the chips of all units, not to the units themselves.
        /// </summary>
        IEnumerable<ITaskOwner> ITaskOwner.Children => Units.SelectMany(x => x.Chips);
    }
}
