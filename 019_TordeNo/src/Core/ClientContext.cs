/*
 * Wraps one accepted client socket with its remote address, its request statistics and two flags
 * read by the server loop. InProcessing marks a request being handled, and IsAlive is cleared once
 * the peer is found gone. Liveness probes are limited to one every five seconds, using the last
 * check time.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace TordeNo.Core
{
    public class ClientContext
    {
        private DateTime _lastCheckingTime;

        public Socket Socket { get; private set; }

        public IPAddress Ip { get; private set; }

        public ClientStatistics Statistics { get; private set; }

        public string Address { get; private set; }

        public bool InProcessing { get; set; }

        public bool IsAlive { get; set; }

        public ClientContext(Socket socket)
        {
            Socket = socket;
            Statistics = new ClientStatistics();

            Ip = (Socket.RemoteEndPoint as IPEndPoint).Address;
            Address = Socket.RemoteEndPoint.ToString();

            InProcessing = false;
            IsAlive = true;

            _lastCheckingTime = DateTime.Now;
        }

        public bool HasRequest => Socket.Available > 0;

        public bool ShouldBeChecked()
        {
            // True once more than five seconds have passed since construction or the last
            // CheckConnection.
            return (DateTime.Now - _lastCheckingTime).TotalSeconds > 5D;
        }

        public void CheckConnection()
        {
            if (Socket.Connected)
            {
                // A socket that polls readable but has no bytes available means the peer closed
                // its side, so that combination marks the client dead.
                bool part1 = Socket.Poll(0, SelectMode.SelectRead);
                bool part2 = Socket.Available == 0;
                IsAlive = !(part1 && part2);
            }
            else
            {
                IsAlive = false;
            }

            _lastCheckingTime = DateTime.Now;
        }
    }
}
