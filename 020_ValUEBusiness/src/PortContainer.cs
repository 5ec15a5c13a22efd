/*
 * Keeps a per-container set of ports, stored by name under a lock, and reconciles it with the port
 * list the derived class reports each time Discover runs. Reported names that are missing are
 * created and added. Stored ports whose names are no longer reported are detached, announced and
 * freed. A guard lets only one Discover pass run at a time per container, and derived classes hook
 * in before and after reconciliation. Server is the concrete container for one address: GetPorts
 * asks that server's client for ports and qualifies their names with the address, the start hook
 * can launch a local server, and the end hook frees the client when no ports remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValUE.Common;
using ValUE.Common.Logging;
using ValUE.Common.Resources;
using ValUE.Common.Settings;
using Privito.Communication;
using Privito.Communication.Server;
using Privito.Common.Logging;
using Privito.Common.Notifying;
using Privito.Discovering;
using Privito.Common.Extensions;
using Privito.Abstractions;
using Privito.Common.Threading;
using Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    public abstract class PortContainer : IDiscoveryRoot, ITaskOwner
    {
        /// <summary>
        /// Keyed by port name; both AddPort and RemovePort change it only inside lock(_ports).
        /// </summary>
        Dictionary<string, Port> _ports = new Dictionary<string, Port>();
        /// <summary>
        /// Held for the whole Discover pass; when TryLock fails, Discover returns without doing
        /// anything, and IsDiscovering reports whether a pass holds the guard.
        /// </summary>
        ThreadSafeGuard _discoveringGuard = new ThreadSafeGuard();

        // main interfaces
        public abstract string Name { get; }
        public abstract bool IsEnabled { get; }
        public bool IsDisabled => !IsEnabled;
        public bool IsDiscovering => _discoveringGuard.IsLocked;
        /// <summary>
        /// Returns an array copied under the lock, so callers can enumerate it while ports are
        /// added or removed; Discover's removal loop depends on this to call RemovePort
        /// mid-iteration.
        /// </summary>
        public IEnumerable<Port> Ports { get { lock (_ports) return _ports.Values.ToArray(); } }
        public bool IsEmpty => _ports.Count == 0;
        public IEnumerable<ITask> Tasks
        {
            // Lazy iterator: for each enabled port that has content or is set to show when empty,
            // it yields the port's own tasks, then the tasks of every chip on every unit of that
            // port.
            get
            {
                foreach (var port in Ports)
                {
                    if (port.IsEnabled)
                    {
                        if (!port.IsEmpty || port.ShowIfEmpty)
                        {
                            foreach (var task in port.Tasks)
                            {
                                yield return task;
                            }

                            foreach (var task in port.Units.SelectMany(x => x.Chips).SelectMany(x => x.Tasks))
                            {
                                yield return task;
                            }
                        }
                    }
                }
            }
        }

        // main methods
        public abstract void Enable();
        public abstract void Disable();
        /// <summary>
        /// Called only while enabled; an exception from it is logged and treated as an empty list,
        /// which makes Discover remove every existing port.
        /// </summary>
        protected abstract PortInfo[] GetPorts();

        // for derived classes (template-methods)
        protected virtual void OnDiscoveryStart() { }
        protected virtual void OnDiscoveryEnd() { }

        // helpers

        private Port CreatePort(PortInfo info)
        {
            var @interface = InterfaceFactory.Instance.GetInterface(info.Name);
            var port = new Port(@interface, info.Description);
            return port;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a port with the same name is already stored,
        /// so adding an existing name fails before any event is published.
        /// </summary>
        public Port AddPort(PortName name)
        {
            var port = new Port(InterfaceFactory.Instance.GetInterface(name));
            AddPort(port);
            return port;
        }

        void AddPort(Port port)
        {
            // The container link is set before the port becomes visible in the dictionary and
            // before the event is published.
            port.Container = this;
            lock (_ports) _ports.Add(port.Name, port);
            EventAggregator.Publish(new PortAddedEvent(port));
        }

        public void RemovePort(PortName name)
        {
            Port port;
            // The indexer throws KeyNotFoundException for an unknown name, and nothing is changed.
            lock (_ports) port = _ports[name];
            RemovePort(port);
        }

        /// <summary>
        /// Detaches, unregisters and publishes first; Free runs last, after the removal event has
        /// been published.
        /// </summary>
        void RemovePort(Port port)
        {
            port.Container = null;
            lock (_ports) _ports.Remove(port.Name);
            EventAggregator.Publish(new PortRemovedEvent(port));
            port.Free();
        }

        public void FreePorts()
        {
            // Frees a snapshot of the ports in parallel but leaves them in the dictionary.
            System.Threading.Tasks.Parallel.ForEach(Ports, x => x.Free());
        }

        #region IDiscoveryRoot Members

        string IDiscoveryRoot.Name => Name;

        IEnumerable<IDiscoverable> IDiscoveryRoot.Children => Ports.ToArray();

        public virtual void Discover()
        {
            if (_discoveringGuard.TryLock())
            {
                try
                {
                    // A disabled container with no ports has nothing to reconcile, so neither hook
                    // runs; a disabled container that still holds ports goes on with an empty list
                    // and loses them all.
                    if (IsDisabled && IsEmpty)
                    {
                        Logs.Default.InfoIf(ValUESettings.DiscoveryLogging, $"Discovering {Name} skipped.");
                    }
                    else
                    {
                        Logs.Default.InfoIf(ValUESettings.DiscoveryLogging, $"Discovering ports on {Name} started.");
                        OnDiscoveryStart();
                        // Stays empty when disabled or when GetPorts throws. Example: stored A and
                        // B with GetPorts failing gives infos = [], so both are removed below.
                        PortInfo[] infos = new PortInfo[0];
                        if (IsEnabled)
                        {
                            try
                            {
                                infos = GetPorts();
                            }
                            catch (Exception error)
                            {
                                Logs.Default.Warn($"Discovering ports on {Name} failed.", error);
                            }
                        }

                        // create new
                        foreach (var info in infos)
                        {
                            // Only unknown names are created; existing ports are kept as they are.
                            // The check is repeated after each AddPort, so a repeated name in
                            // infos is created once. One failing CreatePort is logged and the loop
                            // goes on.
                            if (!_ports.ContainsKey(info.Name))
                            {
                                try
                                {
                                    var port = CreatePort(info);
                                    AddPort(port);
                                }
                                catch (Exception error)
                                {
                                    Logs.Default.Warn($"Failed to initialize Port entity for \"{info.Name}\".", error);
                                }
                            }
                        }

                        // remove old
                        foreach (var port in Ports)
                        {
                            // Example: stored A and B with infos reporting B and C: C was added
                            // above, A is removed here, and B is untouched.
                            if (!infos.Any(x => x.Name == port.Name))
                            {
                                var msg = string.Format("Removing port {0} instance 0x{1:X8} because it became unavailable", port.Name, port.GetHashCode());
                                Logs.Get(port.Name).Debug(msg);
                                RemovePort(port);
                            }
                        }

                        // Sized from the port count after both additions and removals.
                        Discovery.OptimizeThreadPool(_ports.Count);

                        // report

                        var portsText = _ports.Count > 0 ? "Following ports discovered: " + string.Join(", ", _ports.Select(x => x.Key)) + "." : "No ports discovered.";
                        Logs.Default.InfoIf(ValUESettings.DiscoveryLogging, $"Discovering ports on {Name} finished. {portsText}");

                        // OnDiscoveryEnd runs last, so derived classes see the final port set;
                        // Server uses it to free its client when the set is empty.
                        Host.Instance.UpdateConnectionPorts();
                        OnDiscoveryEnd();
                    }
                }
                finally
                {
                    // Released in finally, so an exception from a hook, GetPorts handling or
                    // removal cannot leave the container permanently marked as discovering.
                    _discoveringGuard.Unlock();
                }
            }
        }

        #endregion

        #region ITaskOwner Members

        /// <summary>
        /// The container owns no tasks itself; task owners below it are reached through Children,
        /// which are its ports.
        /// </summary>
        IEnumerable<ITask> ITaskOwner.Tasks => Enumerable.Empty<ITask>();

        IEnumerable<ITaskOwner> ITaskOwner.Children => Ports;

        #endregion
    }

    public class Server : PortContainer
    {
        public ServerAddress Address { get; }
        public ServerUri Uri { get; }

        public Server(string address)
        {
            this.Address = new ServerAddress(address);
            this.Uri = new ServerUri(address);
        }

        public override string Name => Address;

        /// <summary>
        /// Enabled unless the address string is in the disabled-addresses setting; Enable and
        /// Disable only edit that setting and publish events.
        /// </summary>
        public override bool IsEnabled => !ValUESettings.ServerDisabledAddresses.Contains((string)Address);

        public bool IsLocal => new ServerAddress(Address).IsLocalhost;

        #region PortContainer's implementation

        public override void Enable()
        {
            ValUESettings.EnableServerAddress(Address);
            EventAggregator.Publish(new ServerEnabledEvent(this));
        }

        public override void Disable()
        {
            // The question is asked only when this server's address equals the detected local
            // server address: Cancel aborts without disabling, Yes also tries to stop the local
            // process, and No just disables.
            if (ServerUtils.TryGetLocalAddress(out var address) && address == Address)
            {
                var confirm = DialogBox.Confirm("Do you also want to close local TordeNo process and release ports?", DialogButtons.YesNoCancel);
                if (confirm == DialogResult.Cancel)
                {
                    return;
                }
                else if (confirm == DialogResult.Yes)
                {
                    ServerUtils.TryStopLocal();
                }
            }

            ValUESettings.DisableServerAddress(Address);
            EventAggregator.Publish(new ServerDisabledEvent(this));
        }

        /// <summary>
        /// Stops this server's tasks and closes the client cached for Uri; a later GetPorts call
        /// obtains a client again through GetClient.
        /// </summary>
        public void Free()
        {
            this.StopTasks(true);
            ServerClients.CloseClient(Uri);
        }

        protected override void OnDiscoveryStart()
        {
            // Only for an enabled localhost server with no local server detected; after a
            // successful start it blocks the discovery thread for one second before GetPorts runs.
            if (IsLocal && IsDisabled == false)
            {
                if (!ServerUtils.TryGetLocalAddress(out _))
                {
                    // server is not started
                    if (ServerManager.Instance.TryStartServer(Address))
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        protected override void OnDiscoveryEnd()
        {
            // A server that reports no ports after discovery keeps no open client.
            if (IsEmpty)
            {
                Free();
            }
        }

        protected override PortInfo[] GetPorts()
        {
            var client = ServerClients.GetClient(Uri);

            var ports = client.GetAllPorts();
            foreach (var port in ports)
            {
                // Names are rewritten with the server address, so the names stored and compared in
                // Discover are qualified by the server they came from.
                port.Name = Address.ToServerUri(port.Name);
            }

            return ports;
        }

        #endregion
    }
}
