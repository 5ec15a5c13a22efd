/*
 * Sharing client that sends a request to a port under a protocol, starts sessions, and pops and
 * answers exchanges by id.
 */
using System;

namespace Privito.Communication.Sharing
{
    public interface IShareClient
    {
        byte[] Exchange(string session, PortName port, ShareProtocolType protocol, byte[] request, int? expectedResponseLength);

        string StartSession();
        ShareExchangeInfo PopExchange(string session, int delayMs);
        void UpdateExchange(string id, byte[] response, Exception error);
    }
}
