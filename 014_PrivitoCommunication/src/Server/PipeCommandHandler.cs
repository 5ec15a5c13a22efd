/*
 * Runs the server side of the local control pipe on a background task: it accepts one client,
 * reads one framed request, replies and disconnects, then waits for the next client.
 * GET_ADDRESS_REQUEST is answered with the address text; STOP_REQUEST gets an empty reply, after
 * which the pipe closes, StopRequestReceived fires and the task ends. Call Start once, then
 * WaitForFinished to join the task.
 */
namespace Privito.Communication.Server
{
    using System;
    using System.IO.Pipes;
    using System.Linq;
    using System.Threading.Tasks;

    public class PipeCommandHandler
    {
        private NamedPipeServerStream _pipe;
        private ServerAddress _address;
        private Task _task;
        public event Action StopRequestReceived;

        /// <summary>
        /// WaitForFinished gives up after this many milliseconds and logs an error instead of
        /// blocking.
        /// </summary>
        private int STOP_WAIT_TIMEOUT_MS => 1000;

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
                    // Limited to one server instance, so clients are served strictly one after
                    // another.
                    _pipe = new NamedPipeServerStream(ServerPipeTransport.NAME, PipeDirection.InOut, 1);
                    while (true)
                    {
                        if (!_pipe.IsConnected)
                        {
                            // Blocks this task until a client connects; each request ends with a
                            // disconnect, so this runs on every turn.
                            _pipe.WaitForConnection();
                        }

                        var transport = new ServerPipeTransport(_pipe);
                        string request;
                        try
                        {
                            request = transport.Receive();
                        }
                        catch (Exception exception)
                        {
                            // A client that disconnects without a whole message is dropped so the
                            // next client can connect.
                            Logs.Default.Info(exception.Message);
                            _pipe.Disconnect();
                            continue;
                        }
                        Logs.Default.Info($"Pipe <<<< '{request}'");

                        // Matching is case-insensitive; an unknown text gets an empty reply.
                        var requestMessage = Enum.GetValues(typeof(ServerPipeMessage)).Cast<ServerPipeMessage?>().SingleOrDefault(x => x.ToString().ToLower() == request.ToLower());
                        var response = string.Empty;
                        switch (requestMessage)
                        {
                            case ServerPipeMessage.GET_ADDRESS_REQUEST:
                                // With no address set, the ?? yields an empty reply, which
                                // TryGetLocalAddress then fails to parse.
                                response = _address ?? string.Empty;
                                break;
                            case ServerPipeMessage.STOP_REQUEST:
                                break;
                            default:
                                Logs.Default.Info($"Not supported Server Pipe message - '{request}'");
                                break;
                        }

                        transport.Send(response);
                        Logs.Default.Info($"Pipe >>>> '{response}'");

                        if (requestMessage == ServerPipeMessage.STOP_REQUEST)
                        {
                            // The stop reply is written before disconnecting, so the Receive in
                            // TryStopLocal gets it before the pipe goes away.
                            _pipe.Disconnect();
                            _pipe.Close();
                            StopRequestReceived?.Invoke();
                            return;
                        }

                        _pipe.Disconnect();
                    }
                }
                catch (Exception exception)
                {
                    // Any failure outside reading a request ends the loop and the task, with only
                    // its message logged.
                    Logs.Default.Info(exception.Message);
                    return;
                }
                finally
                {
                    // After a stop this runs on an already closed pipe; _pipe is null only when
                    // creating the pipe failed.
                    _pipe?.Close();
                }
            });
        }

        public void WaitForFinished()
        {
            if (_task != null)
            {
                // If the task is still blocked waiting for a client, this times out and logs an
                // error, and the task keeps running.
                if (_task.Wait(STOP_WAIT_TIMEOUT_MS))
                {
                    Logs.Default.Info("Pipe Handler task finished");
                    return;
                }

                Logs.Default.Error("Failed to Wait for Finished Pipe Handler task");
            }
        }
    }
}
