using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Server;
using Privito.Communication.Server.Grpc;
using Privito.Communication.Server.Tcp;
using Privito.Communication.Sharing;
using Privito.Communication.Vcp;
using Privito.Vcp.Tests;

namespace RemoteServers.Tests
{
    /// <summary>
    /// The remote servers are the stand-ins in stubs/, run in-process on loopback over https (the
    /// ASP.NET Core development certificate, trusted with `dotnet dev-certs https --trust`); the
    /// chip at the end of each path is played by the test on a pty.
    /// </summary>
    public class RemoteServersTests
    {
        private static readonly VcpAddress Local = new VcpAddress(MacAddress.Empty, 0, 0xFFFF);
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "remote-servers-tests");

        static RemoteServersTests()
        {
            // TordeNo keeps its configuration under XDG_CONFIG_HOME, and its pipe TORDENO_PIPE is a
            // socket in the temp folder: both private here, so TordeNo.Tests running at the same
            // time meets neither.
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Environment.SetEnvironmentVariable("TMPDIR", Home);
        }

        [Fact]
        public void HttpsRemotePortListsPortsAndExchangesThroughTheGrpcServerAndTordeNo()
        {
            using var pty = new Pty();
            var tordeNo = $"tcp://127.0.0.1:{FreePort()}";
            var main = Task.Run(() => TordeNo.Program.Main(new[] { "--address", tordeNo, "--multi-instance" }));
            WaitListening(new Uri(tordeNo), main);
            var https = $"https://localhost:{FreePort()}";
            var grpc = Start(GrpcPortServer.Program.Build(new[] { "--urls", https, "--tordeno", tordeNo }));
            var direct = new TcpServerClient(new ServerUri(tordeNo));
            try
            {
                var client = ServerClients.GetClient(new ServerUri(https));
                Assert.IsType<GrpcServerClient>(client);
                Assert.Equal(direct.GetPorts(InterfaceType.Uart).Select(x => (x.Name, x.Description ?? string.Empty)), client.GetPorts(InterfaceType.Uart).Select(x => (x.Name, x.Description)));
                Assert.Equal(direct.Version, client.Version);

                var api = TransportHub.GetOrCreate($"{https}/{pty.PortName}").CreateHifApi();
                var chip = Answer(pty, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, api.Get(Local, 0x010300, 8));
                Assert.Equal(0x010300u, chip.Result.LeafAddress);
            }
            finally
            {
                TransportHub.Clear();
                direct.Close();
                Stop(grpc);
                ServerUtils.TryStopLocal();
                Assert.True(main.Wait(10000), "TordeNo did not end");
            }
        }

        [Fact]
        public void SharePortExchangeReachesTheFollowersPortAndComesBack()
        {
            using var pty = new Pty();
            // A share URI holds a one-segment port name, so the follower's UART is a /dev/tty* link to the pty.
            var uart = $"ttyRemoteShare{Environment.ProcessId}";
            File.CreateSymbolicLink("/dev/" + uart, "/dev/" + pty.PortName);
            var https = $"https://localhost:{FreePort()}";
            var hub = Start(ShareHub.Program.Build(new[] { "--urls", https }));
            ShareFollowerService follower = null;
            try
            {
                // The follower as ValUE's ShareFollower starts one: a session for its local port.
                var address = new ShareAddress(https);
                var followerClient = ShareClients.GetClient(address);
                var uri = address.ToShareUri(followerClient.StartSession(), uart);
                follower = new ShareFollowerService(uri, followerClient);

                var api = TransportHub.GetOrCreate((string)uri).CreateHifApi();
                var chip = Answer(pty, new byte[] { 9, 8, 7, 6 });
                Assert.Equal(new byte[] { 9, 8, 7, 6 }, api.Get(Local, 0x010100, 4));
                Assert.Equal(0x010100u, chip.Result.LeafAddress);
            }
            finally
            {
                follower?.Stop();
                TransportHub.Clear();
                InterfaceFactory.Instance.CloseInterface(PortName.Create(uart));
                Stop(hub);
                File.Delete("/dev/" + uart);
            }
        }

        /// <summary>
        /// Plays the chip for one request, answering its HIF get with the value; gives the request
        /// it got.
        /// </summary>
        private static async Task<HifPacket> Answer(Pty pty, byte[] value)
        {
            var sent = await PtyChip.Answer(pty, request => HifPacket.Create(request.CommandType, request.LeafAddress, request.LeafSize, value, HifReturnCode.CommandReady));
            return new HifPacket(new VcpFrame(sent).Payload.Bytes);
        }

        private static WebApplication Start(WebApplication app)
        {
            app.StartAsync().Wait();
            return app;
        }

        private static void Stop(WebApplication app)
        {
            app.StopAsync().Wait();
            app.DisposeAsync().AsTask().Wait();
        }

        private static void WaitListening(Uri address, Task main)
        {
            using var probe = new TcpClient();
            for (var i = 0; !probe.Connected; i++)
            {
                try { probe.Connect(address.Host, address.Port); }
                catch (SocketException) when (i < 100 && !main.IsCompleted) { Task.Delay(100).Wait(); }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
