/*
 * Performs a plain request and response exchange over a port interface: it sends the request, then
 * collects bytes until the expected response length arrives or the device response timeout passes,
 * throwing TransportTimeoutException with the bytes received so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Privito.Communication.Serial
{
    public class UartTransport: ITransport
    {
        private IInterface _port;

        public UartTransport(IInterface port)
        {
            _port = port;
        }
        
        public ProtocolType Protocol => ProtocolType.Uart;

        public string PortName => _port.Name;
        
        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            _port.Send(request, context);
            // A missing or zero expected length means no reply is awaited, and an empty array is
            // returned right after sending.
            int left = context.Options.ExpectedResponseLength ?? 0;
            if (left == 0)
                return new byte[0];
            
            List<byte> fullResponse = new List<byte>();
            int timeout = CommunicationOptions.DeviceResponseTimeout;
            Stopwatch time = Stopwatch.StartNew();
            do
            {
                byte[] response = _port.Receive(context) ?? new byte[0];
                fullResponse.AddRange(response);
                int received = response.Length;
                // The loop runs at least once; for 10 expected bytes received as 4 then 6, left
                // drops to 6 and the second read completes it, and any extra bytes in the last
                // read are kept.
                if (received >= left)
                    return fullResponse.ToArray();
                left -= received;
            } while (time.ElapsedMilliseconds < timeout);

            time.Stop();
            throw new TransportTimeoutException($"No valid Uart response received for request \"{BitConverter.ToString(request)}\" within timeout. Received {fullResponse.Count} bytes: \"{BitConverter.ToString(fullResponse.ToArray())}\"", (int)time.ElapsedMilliseconds);
        }
    }
}
