/*
 * APhyAppApi sends A-PHY commands over the ITransport held by its Api base. RunCommand resolves
 * the cluster and port for the target process from the transport's port definition. It packs them
 * with the device, command and optional event awaiter into a TransportContext, then passes the
 * payload to RunExchange, which returns the transport's reply bytes. The static Create overloads
 * get a transport from TransportHub.GetOrCreate by name, PortName or interface and build the API
 * on it.
 */
using System;
using Privito.Common.Diagnostics;
using Privito.Common.Threading;
using Privito.Communication.APhy;

namespace Privito.Communication.APhyApp
{
    public class APhyAppApi : Api
    {
        public APhyAppApi(ITransport transport) : base(transport)
        {
        }

        public APhyAppApi(ITransport transport, IThreadService thread, IStopwatchService stopwatch) : base(transport, thread, stopwatch)
        {
        }

        public byte[] RunCommand(CyletraProcIdEnum process, byte device, UInt16 command, byte[] payload, APhyEventAwaiter awaiter = null)
        {
            byte? cluster = null;
            ushort port;
            // A single-socket port uses one port number for every process and leaves cluster null.
            // An APhyAppPortName looks up a (cluster, port) pair in CommunicationOptions, indexed
            // by port definition and then by process. Any other port definition type throws.
            if (Transport.PortDefinition is APhyAppSingleSocketPortName singleSocketPort)
            {
                port = singleSocketPort.Port;
            }
            else if (Transport.PortDefinition is APhyAppPortName apphyAppPort)
            {
                var (rCluster, rPort) = CommunicationOptions.APhyAppProcessMappings[apphyAppPort][process];
                cluster = rCluster;
                port = rPort;
            }
            else
            {
                throw new Exception($"{nameof(APhyAppPortName)} expected. Actual: {Transport.PortDefinition}.");
            }

            var context = TransportContext.Create(options =>
            {
                options.APhy.App = new APhyAppId
                {
                    Cluster = cluster,
                    Process = process,
                    Port = port
                };
                options.APhy.Device = device;
                // Commands sent through this method always carry sequence number 0.
                options.APhy.SeqNum = 0;
                options.APhy.Command = command;
                options.APhy.EventAwaiter = awaiter;
            });

            return RunExchange(payload, context);
        }

        public byte[] RunExchange(byte[] request, TransportContext context)
        {
            return Transport.Exchange(request, context);
        }

        public static APhyAppApi Create(string port)
        {
            return TransportHub.GetOrCreate(port).CreateAPhyApi();
        }

        public static APhyAppApi Create(PortName port)
        {
            return TransportHub.GetOrCreate(port).CreateAPhyApi();
        }

        public static APhyAppApi Create(IInterface @interface)
        {
            return TransportHub.GetOrCreate(@interface).CreateAPhyApi();
        }
    }
}
