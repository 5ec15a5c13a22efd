/*
 * Holds one TCP socket to a server address, connected lazily. Send opens the connection when there
 * is none or when the previous Send threw. Receive and Available use that same socket, so Send
 * must run first. Connecting resolves a host name to its first IPv4 address and tries up to three
 * times, retrying only refused connections. Close shuts the socket down and clears it, so the next
 * Send reconnects.
 */
namespace Privito.Communication.Server.Tcp
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    public class TcpServerChannel
    {
        private IPEndPoint _endPoint;
        private Socket _socket;
        /// <summary>
        /// Set when a Send throws, making the next Send build a fresh connection before writing.
        /// </summary>
        private bool _lastSendFailed;

        public ServerAddress Address { get; private set; }

        public TcpServerChannel(ServerAddress address)
        {
            Address = address;
        }

        public int Available
        {
            // Number of received bytes ready to read without blocking.
            get { return _socket.Available; }
        }

        public void Send(byte[] buffer)
        {
            if (_socket == null || _lastSendFailed)
            {
                EstablishConnection();
            }

            try
            {
                _socket.Send(buffer);
                _lastSendFailed = false;
            }
            catch
            {
                _lastSendFailed = true;
                throw;
            }
        }

        public int Receive(byte[] buffer)
        {
            // Blocks until data arrives and returns the byte count, which is 0 once the peer has
            // shut down its side.
            return _socket.Receive(buffer);
        }

        public void Close()
        {
            if (_socket != null)
            {
                try
                {
                    // Shutdown is only called on a connected socket; a socket that never connected
                    // is just closed.
                    if (_socket.IsBound && _socket.Connected)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                    }

                    _socket.Close();
                    // Clearing the field makes the next Send reconnect.
                    _socket = null;
                }
                catch (SocketException exception)
                {
                    Logs.Default.Warn($"Failed to close socket", exception);
                }
            }
        }

        private void EstablishConnection()
        {
            if (!IPAddress.TryParse(Address.Host, out var ipAddress))
            {
                // Try to Resolve Host name to IP address
                var ipAddresses = Dns.GetHostAddresses(Address.Host)
                    .Where(x => x.AddressFamily == AddressFamily.InterNetwork)
                    .ToArray();
                if (ipAddresses.Length == 0)
                {
                    throw new ArgumentException("Failed to resolve IP addresses for Host '" + Address.Host + "'");
                }

                if (ipAddresses.Length > 1)
                {
                    // The first address comes in DNS order; no other address is tried if it fails.
                    Logs.Default.Warn($"Host '{Address.Host}' resolves to multiple IP addresses. The address '{ipAddresses[0]}' will be used");
                }

                ipAddress = ipAddresses[0];
            }

            int tries = 3;
            for (int i = 1; i <= tries; i++)
            {
                try
                {
                    // Each attempt uses a new socket and endpoint.
                    _endPoint = new IPEndPoint(ipAddress, Address.Port);
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    var args = new SocketAsyncEventArgs()
                    {
                        RemoteEndPoint = _endPoint,
                        UserToken = _socket
                    };

                    var completed = false;
                    // ConnectAsync returns false when it finished synchronously, and Completed is
                    // then not raised, so the flag is set directly below.
                    args.Completed += (sender, e) => completed = true;
                    if (!_socket.ConnectAsync(args))
                    {
                        completed = true;
                    }

                    var timeout = TimeSpan.FromSeconds(3);
                    var task = Task.Run(() =>
                    {
                        // Polls every 500 ms for 3 s, so an attempt takes at most about 3 s; a
                        // connect that completes with an error ends it with that error.
                        for (int elapsed = 0; elapsed < timeout.TotalMilliseconds; elapsed += 500)
                        {
                            if (_socket.Connected)
                            {
                                return SocketError.Success;
                            }

                            if (completed && args.SocketError != SocketError.Success)
                            {
                                return args.SocketError;
                            }

                            Thread.Sleep(500);
                        }

                        return SocketError.TimedOut;
                    });

                    // Blocks this thread until the polling task ends.
                    var result = task.Result;

                    if (result != SocketError.Success)
                    {
                        // TimedOut and other errors leave the attempt as a SocketException, which
                        // is handled below.
                        throw new SocketException((int)result);
                    }
                }
                catch (SocketException exception)
                {
                    // Only a refused connection is retried, after 500 ms. A third refusal, a
                    // timeout or any other socket error is rethrown at once.
                    if (exception.SocketErrorCode == SocketError.ConnectionRefused)
                    {
                        Logs.Default.Warn($"Attempt {i} of {tries} to connect to '{Address}' failed", exception);
                        Thread.Sleep(500);
                        if (i < tries)
                        {
                            continue;
                        }
                    }

                    throw exception;
                }

                // Reached only after a successful connect, and it ends the retry loop.
                break;
            }
        }
    }
}
