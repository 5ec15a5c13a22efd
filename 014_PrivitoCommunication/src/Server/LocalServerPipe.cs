/*
 * Sends one request to the server's named pipe on the local machine and returns its single reply,
 * using the ServerPipeTransport framing, pipe name and 1 s connect timeout.
 */
namespace Privito.Communication.Server
{
    using System.IO.Pipes;
    using System.Security.Principal;

    public static class LocalServerPipe
    {
        public static string RunRequest(ServerPipeMessage request)
        {
            var pipe = new NamedPipeClientStream(
                ServerPipeTransport.SERVER,
                ServerPipeTransport.NAME,
                PipeDirection.InOut,
                PipeOptions.None,
                TokenImpersonationLevel.Impersonation);

            var transport = new ServerPipeTransport(pipe);
            // Throws TimeoutException when no server listens within the timeout; the ServerUtils
            // callers turn that into false.
            pipe.Connect(ServerPipeTransport.CONNECTION_TIMEOUT);
            transport.Send(request.ToString());

            var response = transport.Receive();
            pipe.Close();
            return response;
        }
    }
}
