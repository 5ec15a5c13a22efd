/*
 * Tracks how long a connection has lived and an approximate requests-per-second rate. AddRequest
 * counts requests, and RefreshRps turns the count into a rate once at least a second has passed,
 * then starts a new window.
 */
using System;

namespace TordeNo.Core
{
    public class ClientStatistics
    {
        private DateTime _startConnectionTime;

        private DateTime _rpsStartTime;
        private int _requestsCount;

        public int RequestsPerSecond { get; private set; }

        public int ConnectionTime => (int)(DateTime.Now - _startConnectionTime).TotalSeconds;

        public ClientStatistics()
        {
            _startConnectionTime = DateTime.Now;
            _rpsStartTime = _startConnectionTime;
        }

        public void AddRequest()
        {
            _requestsCount++;
        }

        public void RefreshRps()
        {
            double msElapsed = (DateTime.Now - _rpsStartTime).TotalMilliseconds;
            if (msElapsed >= 1000)
            {
                // Example: 7 requests over 1400 ms give 7 / 1.4 = 5.
                RequestsPerSecond = (int)((double)_requestsCount / (msElapsed / 1000));
                _requestsCount = 0;
                _rpsStartTime = DateTime.Now;
            }
        }
    }
}
