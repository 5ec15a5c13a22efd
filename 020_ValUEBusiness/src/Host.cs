using System.Collections.Generic;
using System.Linq;
using Privito.Helpers;

namespace ValUE.Business
{
    /// <summary>
    /// Root of the discovered model: the port containers (local ports, servers, shares) and, for
    /// scripts, a Privito host connection whose ports follow theirs.
    /// </summary>
    public class Host : IHostConnection
    {
        private static readonly Host _instance = new Host();

        private Host()
        {
            Connection = new HostConnection(this);
        }

        public static Host Instance => _instance;

        public HostConnection Connection { get; }

        public IEnumerable<PortContainer> PortContainers
        {
            get
            {
                yield return LocalPortHost.Instance;
                foreach (var server in ServerManager.Instance.Servers)
                    yield return server;
                foreach (var session in ShareManager.Instance.Sessions)
                    yield return session;
            }
        }

        public IEnumerable<Port> Ports => PortContainers.SelectMany(x => x.Ports);

        public IEnumerable<Chip> Chips => Ports.SelectMany(x => x.Units).SelectMany(x => x.Chips);

        /// <summary>
        /// Gives the script host connection the current ports.
        /// </summary>
        public void UpdateConnectionPorts()
        {
            Connection.Ports.Sync(Ports.Select(x => x.Connection));
        }
    }
}
