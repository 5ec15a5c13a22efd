/*
 * Serves a single-instance named pipe on a background task, so another local process can ask for
 * the server's address or request shutdown. Start launches a loop that waits for a client, reads
 * one text request, replies and disconnects, then waits again. A Shutdown request is answered with
 * an empty reply first. The pipe is then closed, StopRequestReceived is raised and the task ends.
 * WaitForFinished gives that task up to one second.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using Privito.Communication.Server;
using TordeNo.Logging;

namespace TordeNo.Pipes
{
    public class PipeCommandHandler
    {
        private int STOP_WAIT_TIMEOUT_MS => 1000;

        public event Action StopRequestReceived;

        private Task _task;

        private NamedPipeServerStream _pipe;

        private ServerAddress _address;

        public PipeCommandHandler(ServerAddress address)
        {
            _address = address;
        }

        public void Start()
        {
            _task = Task.Run(() =>
            {
                try
                {
                    var pipeDirection = PipeDirection.InOut;
                    // The last argument allows one server instance of this pipe name.
                    _pipe = new NamedPipeServerStream(
                        ServerPipeTransport.NAME,
                        pipeDirection,
                        1);

                    while (true)
                    {
                        if (!_pipe.IsConnected)
                        {
                            _pipe.WaitForConnection();
                        }

                        var transport = new ServerPipeTransport(_pipe);
                        var request = transport.Receive();
                        Logs.Default.Info($"Pipe <<<< '{request}'");

                        // A null request gets no reply; disconnecting lets the loop wait for a new
                        // client.
                        if (request == null)
                        {
                            _pipe.Disconnect();
                            continue;
                        }

                        // Matches the request text to a ServerPipeMessage name, ignoring case. The
                        // nullable cast makes an unknown request yield null, which reaches the
                        // default branch and gets an empty reply.
                        var command = Enum.GetValues(typeof(ServerPipeMessage)).Cast<ServerPipeMessage?>().SingleOrDefault(x => x.ToString().ToLower() == request.ToLower());
                        var response = string.Empty;

                        switch (command)
                        {
                            case ServerPipeMessage.GetAddress:
                                // The object cast makes this a reference null check; the explicit
                                // conversion supplies the address text.
                                response = (object)_address != null ? (string)_address : string.Empty;
                                break;

                            case ServerPipeMessage.Shutdown:
                                // respond first
                                break;

                            default:
                                Logs.Default.Info($"Not supported Server Pipe message - '{command}'");
                                break;
                        }

                        transport.Send(response);
                        Logs.Default.Info($"Pipe >>>> '{response}'");

                        // Shutdown ends the task here instead of looping, and the event fires only
                        // after the reply is sent and the pipe closed.
                        if (command == ServerPipeMessage.Shutdown)
                        {
                            _pipe.Disconnect();
                            _pipe.Close();
                            StopRequestReceived?.Invoke();
                            return;
                        }

                        _pipe.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the loop for good; it is logged at Info level and finally
                    // closes the pipe.
                    Logs.Default.Info(ex.Message);
                }
                finally
                {
                    _pipe?.Close();
                }
            });
        }

        public void WaitForFinished()
        {
            if (_task != null)
            {
                if (_task.Wait(STOP_WAIT_TIMEOUT_MS))
                {
                    Logs.Default.Info("Pipe Handler task finished");
                }
                else
                {
                    Logs.Default.Error("Failed to Wait for Finished Pipe Handler task");
                }
            }
        }
    }
}
