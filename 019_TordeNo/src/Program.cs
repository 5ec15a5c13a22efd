/*
 * Console entry point that parses the command-line options and refuses to start a second instance
 * unless multi-instance mode is set. It then boots configuration and native libraries and runs a
 * server chosen by the address scheme. The main thread blocks on a shared event that is set by
 * Ctrl+C or by a stop request arriving through the pipe handler. After that it stops the server,
 * closes the host ports and destroys the device SDK, in that order. Any exception along the way is
 * printed and turns into exit code 1.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommandLine;
using Privito.Common.Notifying;
using Privito.Communication.Server;
using TordeNo.Config;
using TordeNo.Core;
using TordeNo.Tcp;
using TordeNo.Logging;
using Privito.Communication.APhy;

namespace TordeNo
{
    public class Program
    {
        private static readonly int FAIL_RETURN_CODE = 1;

        private static IHost _host;
        private static IServer _server;
        private static PipeCommandHandler _pipe;
        private static ManualResetEvent _cancelEvent;

        public static int Main(string[] args)
        {

            // Set before parsing so the address prompt that Boot may show writes to the console.
            DialogBox.Configure(new ConsoleDialogBox());
            // On parse errors the parser prints its own help or error text, and the process exits
            // with code 1.
            return Parser.Default
                .ParseArguments<ConfigFrame>(args)
                .MapResult(
                    Run,
                    x => FAIL_RETURN_CODE
                    );
        }

        private static int Run(ConfigFrame cliOptions)
        {
            // With multi-instance set the mutex is never created, so no lock is taken and no check
            // is made.
            if (!cliOptions.MultiInstance && !Bootstrapper.TryCreateSingleInstance())
            {
                string warningMessage = $"TordeNo {Bootstrapper.AppVersion} is already running";
                // The warning names the local address when one can be resolved.
                if (ServerUtils.TryGetLocalAddress(out ServerAddress address))
                {
                    Console.WriteLine($"{warningMessage} on {address}...");
                }
                else
                {
                    Console.WriteLine(warningMessage + " but server address could not be resolved...");
                }
                return FAIL_RETURN_CODE;
            }

            Logs.ConsoleWriteLine($"TordeNo {Bootstrapper.AppVersion} started\n");
            try
            {
                Bootstrapper.Boot(cliOptions);

                // Start pipe handler for info commands while main server is running
                _pipe = new PipeCommandHandler(Bootstrapper.GetConfigProvider().ActiveServerAddress);
                // The wait runs on a separate task so the pipe callback is not blocked; the null
                // check covers a stop request that arrives before _cancelEvent exists.
                _pipe.StopRequestReceived += () => { Task.Run(() => { _pipe.WaitForFinished(); _cancelEvent?.Set(); }); };
                _pipe.Start();

                // Create host
                _host = new Host(Bootstrapper.GetConfigProvider());

                // Server config
                _cancelEvent = new ManualResetEvent(false);
                // Setting Cancel keeps the process alive on Ctrl+C so the shutdown steps below
                // still run.
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; _cancelEvent.Set(); };

                // Create and start server on predefined address
                switch (Bootstrapper.GetConfigProvider().ActiveServerAddress.Scheme)
                {
                    case "tcp":
                        _server = new TcpServer(Bootstrapper.GetConfigProvider(), _host);
                        break;
                    case "http":
                        throw new NotSupportedException();
                }
                // If listening fails, the wait is skipped and shutdown starts at once, yet Run
                // still returns 0.
                if (_server.TryStartListen())
                {
                    _server.Run();
                    _cancelEvent.WaitOne(); // Block
                }
                // Stop server gracefully
                _server.StopAndWaitForFinished();

                // Close host ports
                _host.ClosePorts();

                // Destroy APhy SDK
                if (APhySdk.Initialized)
                {
                    // Destroyed only when initialized, matching the platform check around Init in
                    // Bootstrapper.
                    APhySdk.Destroy();
                }
            }
            catch (Exception e)
            {
                Logs.ConsoleWriteLine("Failed to Run Server - " + e.Message);
                return FAIL_RETURN_CODE;
            }
            return 0;
        }
    }
}
