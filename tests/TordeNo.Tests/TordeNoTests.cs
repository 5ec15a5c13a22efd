using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Privito.Communication.Server;
using TordeNo;
using TordeNo.Config;

namespace TordeNo.Tests
{
    // One server at a time: the pipe name TORDENO_PIPE is fixed, so the tests of this class run in turn.
    public class TordeNoTests
    {
        static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "tordeno-tests");
        static readonly string ConfigFile = Path.Combine(ConfigHome, "Privito", "TordeNo", "TordeNo.vconfig");

        // the server keeps its configuration under XDG_CONFIG_HOME; .NET uses that folder only once it exists
        static TordeNoTests()
        {
            Directory.CreateDirectory(ConfigHome);
            // Removed up front so the pipe test can see the server write it afresh with defaults.
            if (File.Exists(ConfigFile)) File.Delete(ConfigFile);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        sealed class Server : IDisposable
        {
            public readonly string Address;
            public readonly Task<int> Main;
            readonly TcpClient _client = new TcpClient();

            public Server(string host, params string[] options)
            {
                Address = $"tcp://{host}:{FreePort()}";
                var args = new List<string> { "--address", Address, "--multi-instance" };
                args.AddRange(options);
                Main = Task.Run(() => Program.Main(args.ToArray()));
                var uri = new Uri(Address);
                // Failures are caught and retried every 100 ms only while i < 100 and Main is
                // still running; past that, the SocketException reaches the test.
                for (var i = 0; !_client.Connected; i++)
                {
                    try { _client.Connect(uri.Host, uri.Port); }
                    catch (SocketException) when (i < 100 && !Main.IsCompleted) { Task.Delay(100).Wait(); }
                }
            }

            public JsonElement Ask(string json)
            {
                var stream = _client.GetStream();
                // Each request is ended by the <EOM> marker.
                var bytes = Encoding.UTF8.GetBytes(json + "<EOM>");
                stream.Write(bytes, 0, bytes.Length);
                var text = new StringBuilder();
                var buffer = new byte[4096];
                stream.ReadTimeout = 10000;
                // Reads until the text ends with the marker, as an answer can span several reads;
                // a read of 0 bytes means the server closed the connection.
                while (!text.ToString().EndsWith("<EOM>"))
                {
                    var n = stream.Read(buffer, 0, buffer.Length);
                    Assert.True(n > 0, "connection closed");
                    text.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }
                // The marker is cut off before parsing.
                return JsonDocument.Parse(text.ToString(0, text.Length - "<EOM>".Length)).RootElement;
            }

            public void Dispose()
            {
                _client.Dispose();
                // A server that has already ended, as after the pipe test's stop, is not asked
                // again.
                if (!Main.IsCompleted) ServerUtils.TryStopLocal();
                Assert.True(Main.Wait(10000), "server did not end");
            }
        }

        /// <summary>
        /// A request that succeeded carries a JSON null in errors.
        /// </summary>
        static void NoErrors(JsonElement response) => Assert.Equal(JsonValueKind.Null, response.GetProperty("errors").ValueKind);

        [Fact]
        public void Tcp_commands_answer()
        {
            // The 700 is checked below as the command-line value that get-config reports.
            using var server = new Server("127.0.0.1", "--device-response-timeout", "700");

            var ports = server.Ask("{\"command\":\"ports\",\"args\":{\"type\":\"uart\"}}");
            NoErrors(ports);
            Assert.Equal("ports", ports.GetProperty("command").GetString());
            Assert.Equal(JsonValueKind.Array, ports.GetProperty("response").GetProperty("ports").ValueKind);

            // --opt from the command line is in effect, then set-config overrides it at run time
            var config = server.Ask("{\"command\":\"get-config\",\"args\":{}}");
            NoErrors(config);
            Assert.Equal("700", config.GetProperty("response").GetProperty("device-response-timeout").GetString());
            // ewi is what the server reports for console log levels when none is given.
            Assert.Equal("ewi", config.GetProperty("response").GetProperty("log-levels-console").GetString());
            NoErrors(server.Ask("{\"command\":\"set-config\",\"args\":{\"device-response-timeout\":\"900\",\"log-levels-console\":\"ew\"}}"));
            config = server.Ask("{\"command\":\"get-config\",\"args\":{}}");
            Assert.Equal("900", config.GetProperty("response").GetProperty("device-response-timeout").GetString());
            Assert.Equal("ew", config.GetProperty("response").GetProperty("log-levels-console").GetString());

            var help = server.Ask("{\"command\":\"help\",\"args\":{}}");
            NoErrors(help);
            Assert.Contains($"CydaLio server {server.Address} --command fwlogs-lasttimestamp", help.GetProperty("response").GetString());

            // a pretty-printed request is read whole
            NoErrors(server.Ask("{\n  \"command\": \"help\",\n  \"args\": {}\n}"));

            var statistics = server.Ask("{\"command\":\"get-statistics\",\"args\":{}}");
            NoErrors(statistics);
            Assert.Equal(JsonValueKind.Object, statistics.GetProperty("response").ValueKind);

            // Truncated JSON: the server answers with the command request-parse-failure and the
            // parse message as its first error.
            var unparsable = server.Ask("{\"command\":\"ports\",");
            Assert.Equal("request-parse-failure", unparsable.GetProperty("command").GetString());
            Assert.Contains("Failed to parse request message", unparsable.GetProperty("errors")[0].GetString());
        }

        [Fact]
        public void Acmp_ports_are_the_aphy_sdk_buses()
        {
            // The APhy SDK stand-in (libvalens_aphy beside this assembly) has one adapter, /dev/i2c-1.
            using var server = new Server("127.0.0.1", "--acmp-enabled", "true", "--i2c-enabled", "false");
            var ports = server.Ask("{\"command\":\"ports\",\"args\":{\"type\":\"acmp\"}}");
            NoErrors(ports);
            // Exactly one ACMP port, named I2C-1 for /dev/i2c-1.
            Assert.Equal("I2C-1", Assert.Single(ports.GetProperty("response").GetProperty("ports").EnumerateArray()).GetString());
        }

        [Fact]
        public void Pipe_gives_address_and_stops_server()
        {
            using var server = new Server("127.0.0.1");
            // the configuration file is written with defaults when missing
            Assert.True(File.Exists(ConfigFile));
            // a client that leaves without a request does not end the pipe's service
            using (var client = new NamedPipeClientStream(ServerPipeTransport.SERVER, ServerPipeTransport.NAME)) client.Connect(1000);

            Assert.Equal(server.Address, LocalServerPipe.RunRequest(ServerPipeMessage.GET_ADDRESS_REQUEST));
            Assert.False(server.Main.IsCompleted);
            Assert.True(ServerUtils.TryStopLocal());
            Assert.True(server.Main.Wait(10000));
            // Exit code 0 after a stop through the pipe.
            Assert.Equal(0, server.Main.Result);
        }

        [Fact]
        public void Client_outside_ipv4_white_list_is_refused()
        {
            // 127.0.0.2 is a loopback address the server does not count as localhost
            using var server = new Server("127.0.0.2", "--ipv4-white-list", "10.0.0.1-10");
            var response = server.Ask("{\"command\":\"get-config\",\"args\":{}}");
            Assert.Contains("Access denied for ip address", response.GetProperty("errors")[0].GetString());
        }

        [Theory]
        [InlineData("tcp://127.0.0.1:11000", "10.0.0.1", "192.168.1.5", true)] // a localhost server takes anyone
        [InlineData("tcp://10.0.0.9:11000", "", "192.168.1.5", true)] // an empty list does not restrict
        [InlineData("tcp://10.0.0.9:11000", "10.0.0.1-5,10.0.1.1-10.0.1.9", "10.0.1.7", true)]
        public void Ipv4_white_list_rule(string server, string whiteList, string client, bool allowed)
        {
            var provider = new ConfigProvider { Config = new ConfigBuilder().Build(null), ActiveServerAddress = new ServerAddress(server) };
            // Override replaces the list with the case's value, the empty one included.
            provider.Override(new Dictionary<string, string> { { "ipv4-white-list", whiteList } });
            var error = Record.Exception(() => provider.CheckIpv4Access(IPAddress.Parse(client)));
            Assert.Equal(allowed, error == null);
        }
    }
}
