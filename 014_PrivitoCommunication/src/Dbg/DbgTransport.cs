/*
 * Carries DBG text exchanges over an IInterface port. Exchange rebuilds an exchange object from
 * the raw request bytes so that the response rule matching that request applies. It sends the
 * whole request, then polls the port and gathers bytes until the exchange accepts them or the
 * device response timeout expires.
 */
namespace Privito.Communication.Dbg
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Privito.Communication;

    public class DbgTransport : ITransport
    {
        private IInterface _port;

        public DbgTransport(IInterface port)
        {
            _port = port;
        }

        public ProtocolType Protocol
        {
            get
            {
                return ProtocolType.Dbg;
            }
        }

        public string PortName
        {
            get
            {
                return _port.Name;
            }
        }

        public PortName PortDefinition
        {
            get
            {
                return _port.Definition;
            }
        }

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            // The exchange type is picked from the request content, which decides how
            // IsResponseValid judges the bytes that come back.
            DbgExchange exchange = DbgExchange.CreateByRequest(request);

            SendRequest(exchange, context);
            ReceiveResponse(exchange, context);

            return exchange.Response;
        }

        private void SendRequest(DbgExchange exchange, TransportContext context)
        {
            Logs.Get(PortName).Debug($"Sent text: {System.Text.Encoding.ASCII.GetString(exchange.Request).ToLiteral()}");
            _port.Send(exchange.Request, context);
        }

        private void ReceiveResponse(DbgExchange exchange, TransportContext context)
        {
            // Chunks are gathered because a reply can arrive over several Receive calls. The whole
            // buffer so far is re-validated after each non-empty chunk.
            List<byte> responseBuffer = new List<byte>();
            byte[] response = new byte[0];

            var responseTimeout = CommunicationOptions.DeviceResponseTimeout;
            Stopwatch totalTimer = Stopwatch.StartNew();
            int elapsed;

            // The do-while makes at least one receive even with a zero timeout. The elapsed time
            // is checked only after a receive returns, so the total wait can pass the timeout.
            do
            {
                var receivedRaw = _port.Receive(context);
                // A null result from Receive counts as nothing received.
                var receivedNonNull = receivedRaw ?? new byte[0];
                if (receivedNonNull.Length > 0)
                {
                    responseBuffer.AddRange(receivedNonNull);
                    response = responseBuffer.ToArray();
                    if (exchange.IsResponseValid(response))
                    {
                        exchange.Response = response;
                        Logs.Get(PortName).Debug($"Received text: {System.Text.Encoding.ASCII.GetString(response).ToLiteral()}");
                        return;
                    }
                }

                elapsed = (int)totalTimer.ElapsedMilliseconds;
            }
            while (elapsed <= responseTimeout);

            // The baud rate is added to the message only when the port is a UART interface.
            var baudInfo = (_port as Serial.UartInterface) is Serial.UartInterface serialPort
                ? $". Baud Rate: {serialPort.BaudRate} bps"
                : string.Empty;

            // The message includes every byte gathered so far, or none if nothing arrived, and the
            // exception carries the elapsed milliseconds.
            throw new TransportTimeoutException($"No valid DBG response received for request \"{BitConverter.ToString(exchange.Request).ToLiteral()}\" " +
                                                $"within timeout. Received {response.Length} bytes: \"{BitConverter.ToString(response).ToLiteral()}\"{baudInfo}", elapsed);
        }
    }
}
