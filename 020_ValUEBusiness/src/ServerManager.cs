/*
 * Singleton registry of Server containers keyed by address, kept in step with the server-address
 * list in settings. Add and Remove change both the dictionary and settings, publish an event and
 * log; Remove then frees the server. RestoreFromSettings reconciles the dictionary against the
 * saved addresses, Refresh starts an asynchronous discovery cycle for one server, and
 * TryStartServer locates and launches the local executable for Server.OnDiscoveryStart.
 */
using System.Collections.Generic;
using System;
using ValUE.Common;
using ValUE.Common.Settings;
using System.Linq;
using Privito.Common.PubSubEvents;
using ValUE.Common.Logging;
using ValUE.Common.Resources;
using Privito.Discovering;
using Privito.Common.Extensions;
using Privito.Communication;
using Privito.Communication.Server;
using Privito.Common.Notifying;
using System.IO;
using Privito.Common.Logging;

namespace ValUE.Business
{
    public class ServerManager
    {
        static readonly ServerManager _instance = new ServerManager();

        private ServerManager() { }

        public static ServerManager Instance => _instance;

        /// <summary>
        /// No lock guards this dictionary; Servers hands out an array copy of its values.
        /// </summary>
        Dictionary<ServerAddress, Server> _servers = new Dictionary<ServerAddress, Server>();

        public static bool IsSupported => ValUEEnv.Edition.IsRnD();

        public IEnumerable<Server> Servers => _servers.Values.ToArray();
        public bool Contains(ServerAddress address) => _servers.ContainsKey(address);

        // CORE OPERATIONS (can be used elsewhere)

        public void RefreshAll()
        {
            // Each server gets its own asynchronous discovery cycle; this method does not wait for
            // them.
            foreach (var server in _servers.Values)
            {
                Refresh(server);
            }
        }

        public void Refresh(Server server)
        {
            Discovery.StartCycleAsync(server);
        }

        public Server Add(string address, bool refresh = false)
        {
            var server = new Server(address);
            // Dictionary.Add throws on a duplicate address before settings are touched or an event
            // is published.
            _servers.Add(server.Address, server);
            ValUESettings.AddServerAddress(server.Address);
            EventAggregator.Publish(new ServerAddedEvent(server));
            Logs.Default.Info(string.Format(CommonStrings.Log_ServerAdded, server.Address));
            if (refresh)
            {
                Refresh(server);
            }
            return server;
        }

        public void RemoveAll()
        {
            // One confirmation covers the batch, but each Remove may still ask again for a server
            // with running tasks; iterating a copy lets Remove change the dictionary.
            var result = DialogBox.Confirm("Are you sure you want to remove all servers?");
            if (result == DialogResult.Yes)
            {
                foreach (var server in _servers.Values.ToArray())
                {
                    Remove(server);
                }
            }
        }

        public void Remove(Server server)
        {
            if (server.HasRunningTasks())
            {
                const DialogButtons buttons = DialogButtons.YesNo;
                const string message = "Server has running tasks (see Task Manager for details). Do you want to Remove server anyway?";
                var result = DialogBox.Confirm(message, buttons);
                // Any answer other than Yes keeps the server registered and untouched.
                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            _servers.Remove(server.Address);
            ValUESettings.RemoveServerAddress(server.Address);
            EventAggregator.Publish(new ServerRemovedEvent(server));
            Logs.Default.Info(string.Format(CommonStrings.Log_ServerDeleted, server.Address));
            server.Free();
        }

        public void RestoreFromSettings()
        {
            // Lazy query: both loops and each Contains call read the settings again, and entries
            // that fail IsValid are ignored. Example: settings [a, b, invalid] with stored [b, c]
            // adds a, keeps b and removes c.
            var @new = ValUESettings.ServerAddresses
                    .Where(x => ServerAddress.IsValid(x)).Select(x => new ServerAddress(x));

            foreach (var address in @new)
            {
                if (!_servers.ContainsKey(address))
                {
                    Add(address, refresh: false);
                }
            }

            foreach (var server in _servers.Values.ToArray())
            {
                if (!@new.Contains(server.Address))
                {
                    // Removal goes through Remove, so a server with running tasks can still
                    // trigger a confirmation dialog here.
                    Remove(server);
                }
            }
        }

        public bool TryStartServer(string address)
        {
            var customPath = ValUESettings.ServerCustomPath;
            // A non-blank custom path takes precedence over the default, and a relative result is
            // resolved against LocalDirectory.
            var serverPath = !string.IsNullOrWhiteSpace(customPath) ? customPath : ServerUtils.DefaultPath;
            // relative paths are relative to LocalDirectory
            if (!System.IO.Path.IsPathRooted(serverPath))
            {
                serverPath = System.IO.Path.Combine(ValUESettings.LocalDirectory, serverPath);
            }
            string[] paths = new string[]
            {
                    serverPath,
                    ServerUtils.DebugPath,
            };

            // Candidates are checked in order, and the first existing file wins.
            var path = paths.FirstOrDefault(x => File.Exists(x));
            if (path == null)
            {
                Logs.Default.Warn("Could not find TordeNo executable. Following paths were checked:" + Environment.NewLine + string.Join(Environment.NewLine, paths));
                return false;
            }
            try
            {
                ServerUtils.StartServer(path, address);
                // True only means StartServer returned without throwing, not that the server is
                // already accepting connections.
                return true;
            }
            catch (Exception error)
            {
                Logs.Default.Warn("Failed to start local server using path \"" + path + "\"", error);
                return false;
            }
        }
    }
}
