/*
 * Finds where the A-PHY host applications for one port live and registers their cluster and UDP
 * socket in the shared process mappings. Load first points the VA7044 process at the given port so
 * that it can ask for the application version. A multi-cluster version then selects the cluster
 * whose VA7044 socket equals that port. Any other version falls back to fixed static sockets and
 * devices. GetDeviceId and the mapping step both depend on Load having filled Va7044App and
 * Va7031Apps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering.APhyApp;

namespace Privito.Discovering
{
    public class APhyAppTopology : IAPhyAppTopology
    {
        /// <summary>
        /// Is set only after the whole load, including the mapping update, has succeeded. A failed
        /// Load can therefore be tried again.
        /// </summary>
        private bool _loaded;
        private APhyAppPortName _def;

        public APhyAppTopology(APhyAppPortName def)
        {
            _def = def;
        }

        public bool IsLoaded => _loaded;


        /// <summary>
        /// Stays null in the static setup. The same value is stored next to each socket in the
        /// process mappings.
        /// </summary>
        public byte? Cluster { get; private set; }

        public APhyAppVersion Va7044AppVersion { get; set; } = APhyAppVersion.Empty;

        public HostApplication Va7044App { get; private set; }

        public IEnumerable<HostApplication> Va7031Apps { get; private set; }

        public APhyClusterInfo[] AllClusters { get; private set; }


        public void Load()
        {
            if (_loaded)
            {
                return;
            }

            var basic = APhyAppApi.Create((PortName)_def);

            try
            {
                // Sends the version query straight to the given port with no cluster. At this
                // point the real topology is still unknown.
                CommunicationOptions.APhyAppProcessMappings[_def][CyletraProcIdEnum.CyletraProcId_va7044App] = (null, _def.Port);
                Va7044AppVersion = basic.Run<ReadAppVersionCommand>().On(APhyNetworkAddress.VA7044).Execute(x => new APhyAppVersion(x.VersionString));
            }
            catch (Exception e)
            {
                // This usually means the host application is not running.
                throw new Exception("Failed to read A-PHY app version.", e);
            }

            if (Va7044AppVersion.IsMultiCluster())
            {
                // However, if we want to use multiple app instances, proceed towards topology detection.
                var clusters = basic.Run<GetTopologyCommand>().On(APhyNetworkAddress.VA7044).Execute(x => x.Clusters);

                // Picks the cluster by matching the VA7044 application socket to the requested
                // port. No match is treated as fatal.
                var cluster = clusters.FirstOrDefault(x => x.Va7044App.socket == _def.Port);

                if (cluster == null)
                {
                    throw new Exception($"Topology does not contain cluster with VA7044 App UDP port {_def.Port}.");
                }

                Cluster = cluster.Number;
                Va7044App = cluster.Va7044App;
                Va7031Apps = cluster.Va7031Apps;
                AllClusters = clusters;
            }
            else
            {
                // Otherwise, we use the static setup.

                Cluster = null;
                Va7044App = new HostApplication
                {
                    socket = CyletraProcIdEnum.CyletraProcId_va7044App.ToStaticUdpPort(),
                    deviceId = 0,
                };

                Va7031Apps = new[]
                {
                    CyletraProcIdEnum.CyletraProcId_va7031App0,
                    CyletraProcIdEnum.CyletraProcId_va7031App1,
                    CyletraProcIdEnum.CyletraProcId_va7031App2,
                    CyletraProcIdEnum.CyletraProcId_va7031App3,
                }
                .Select((x, i) => new HostApplication
                {
                    socket = x.ToStaticUdpPort(),
                    deviceId = x.ToStaticDevice(),
                    aphyPort = (ushort)i,
                })
                .ToArray();

                AllClusters = Array.Empty<APhyClusterInfo>();
            }

            // This runs before _loaded is set. If any VA7031 application has an A-PHY port outside
            // 0..3, it throws, and the topology stays unloaded.
            ApplyCommunicationOptions();
            _loaded = true;
        }

        /// <summary>
        /// Overwrites the temporary VA7044 entry written at the start of Load and adds one entry
        /// per VA7031 application, keyed by the process its A-PHY port maps to.
        /// </summary>
        private void ApplyCommunicationOptions()
        {
            CommunicationOptions.APhyAppProcessMappings[_def][CyletraProcIdEnum.CyletraProcId_va7044App] = (Cluster, Va7044App.socket);

            foreach (var va7031App in Va7031Apps)
            {
                var process = va7031App.aphyPort switch
                {
                    0 => CyletraProcIdEnum.CyletraProcId_va7031App0,
                    1 => CyletraProcIdEnum.CyletraProcId_va7031App1,
                    2 => CyletraProcIdEnum.CyletraProcId_va7031App2,
                    3 => CyletraProcIdEnum.CyletraProcId_va7031App3,
                    _ => throw new Exception($"Could not map A-PHY port {va7031App.aphyPort} to process."),
                };

                CommunicationOptions.APhyAppProcessMappings[_def][process] = (Cluster, va7031App.socket);
            }
        }

        /// <summary>
        /// Searches the VA7031 applications in order and returns the device id of the first one
        /// whose A-PHY port matches the process. Any other process, or a port with no application,
        /// throws.
        /// </summary>
        public byte GetDeviceId(CyletraProcIdEnum process)
        {
            if (process == CyletraProcIdEnum.CyletraProcId_va7044App)
            {
                return (byte)Va7044App.deviceId;
            }

            foreach (var va7031App in Va7031Apps)
            {
                if ((process == CyletraProcIdEnum.CyletraProcId_va7031App0 && va7031App.aphyPort == 0)
                    || (process == CyletraProcIdEnum.CyletraProcId_va7031App1 && va7031App.aphyPort == 1)
                    || (process == CyletraProcIdEnum.CyletraProcId_va7031App2 && va7031App.aphyPort == 2)
                    || (process == CyletraProcIdEnum.CyletraProcId_va7031App3 && va7031App.aphyPort == 3)
                    )
                {
                    return (byte)va7031App.deviceId;
                }
            }

            throw new Exception($"Could not map process {process} to device id.");
        }

        /// <summary>
        /// Returns the same five processes every time, whatever Load found. Detectors that check
        /// this list will therefore try every VA7031 application.
        /// </summary>
        public CyletraProcIdEnum[] GetRunningProcesses()
        {
            return new[]
            {
                CyletraProcIdEnum.CyletraProcId_va7044App,
                CyletraProcIdEnum.CyletraProcId_va7031App0,
                CyletraProcIdEnum.CyletraProcId_va7031App1,
                CyletraProcIdEnum.CyletraProcId_va7031App2,
                CyletraProcIdEnum.CyletraProcId_va7031App3,
            };
        }
    }
}
