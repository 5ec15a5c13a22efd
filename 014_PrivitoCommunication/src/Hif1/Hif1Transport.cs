/*
 * Carries HIF1 requests over an inner transport, splitting a multi-command request into single
 * exchanges and validating and stripping the return code of each response. Exchange chooses its
 * path in order: a VCP address routes to a VCP-over-I2C transport, and a server transport without
 * HIF1 pass-through gets the request unchanged. Pass-through or a caller-set response length sends
 * the request as one exchange, and anything else is parsed into a transaction. Before each parsed
 * command is sent, its expected response length and return-code flag are written into the shared
 * context options, where they remain after Exchange returns.
 */
namespace Privito.Communication.Hif1
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Privito.Communication.Server;
    using Privito.Communication.Utils;
    using Privito.Communication.Vcp;

    public class Hif1Transport : ITransport
    {
        private ITransport _innerTransport;
        private ITransport _vcpI2cTransport;

        public Hif1Transport(ITransport transport, IInterface port)
        {
            // A plain I2C transport also gets a VCP transport built over the same port, for
            // requests that carry a VCP address.
            if (transport.Protocol == ProtocolType.I2c)
            {
                _innerTransport = transport;
                _vcpI2cTransport = new VcpTransport(new VcpI2cTransport(port));
                Protocol = ProtocolType.Hif1OverI2c;
            }
            else if (transport.Protocol.SupportsHif1())
            {
                _innerTransport = transport;
                Protocol = transport.Protocol;
            }
            else
            {
                throw new ArgumentException(string.Format("Unexpected transport type: {0}.",
                    transport.Protocol));
            }
        }

        public ProtocolType Protocol { get; }

        public string PortName
        {
            get { return _innerTransport.PortName; }
        }

        public PortName PortDefinition
        {
            get { return _innerTransport.PortDefinition; }
        }

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // A VCP address is only served over I2C, since only that constructor branch creates
            // the VCP transport.
            if (context.Options.Vcp.Address.HasValue)
            {
                if (Protocol != ProtocolType.Hif1OverI2c)
                {
                    throw new ArgumentException("Need to I2C transport");
                }

                return _vcpI2cTransport.Exchange(request, context);
            }

            var serverTransport = _innerTransport as ServerTransport;
            if (serverTransport != null && !serverTransport.SupportsHif1PassThrough)
            {
                return _innerTransport.Exchange(request, context);
            }

            if (context.Options.PassThrough || context.Options.ExpectedResponseLength.HasValue)
            {
                return SingleExchange(request, context);
            }

            // An empty request gives no commands, and IsReadHDCDTransaction then throws from
            // First().
            var transaction = new Hif1TransportTransaction(request);
            if (transaction.IsReadHDCDTransaction)
            {
                var hdcdCommand = transaction.Commands.First();
                var response = SingleExchange(hdcdCommand, context);
                // The first command's reply names the entity and how many data reads follow. A
                // function field of 12 means 12/4 = 3 data commands, while values 0 to 7 yield 1,
                // and the request must contain exactly that many.
                var functionField = (int)response[0];
                var entityId = Packer.GetUInt16(response, offset: 1);
                var hdcdRepeat = Math.Max(functionField / 4, 1);
                var dataCommands = transaction.Commands.Skip(1).ToArray();
                if (hdcdRepeat != dataCommands.Length)
                {
                    throw new ArgumentException("Inconsistent behavior when try execute transaction");
                }

                var result = new List<byte>();

                for (var i = 0; i < hdcdRepeat; i++)
                {
                    // Descriptor string entities are zero-terminated, so the first zero byte ends
                    // the whole read and later chunks are not requested; other entities
                    // concatenate every chunk.
                    if (entityId != Hif1TransportTransaction.DEV_DESC_STRING_ENTITY_ID &&
                        entityId != Hif1TransportTransaction.USER_DEV_DESC_STRING_ENTITY_ID)
                    {
                        var responseChunk = SingleExchange(dataCommands[i], context);
                        result.AddRange(responseChunk);
                    }
                    else
                    {
                        foreach (var b in SingleExchange(dataCommands[
                            i], context))
                        {
                            if (b == 0)
                            {
                                return result.ToArray();
                            }

                            result.Add(b);
                        }
                    }
                }

                return result.ToArray();
            }
            else
            {
                // Commands run in order, and only the last response is returned.
                byte[] result = null;
                foreach (var cmd in transaction.Commands)
                {
                    result = SingleExchange(cmd, context);
                }

                return result;
            }
        }

        private byte[] SingleExchange(Hif1TransportCommand command, TransportContext context)
        {
            // These settings drive the checks in the byte overload and stay on the context
            // afterwards.
            context.Options.ExpectedResponseLength = (int)command.Info.ResponseLength;
            context.Options.Hif1.HasRetCode = command.Info.HasRetCode;

            return SingleExchange(command.Payload, context);
        }

        private byte[] SingleExchange(byte[] request, TransportContext context)
        {
            if (CommunicationOptions.Hif1LoggingEnabled)
            {
                Logs.Get(PortName).Info(new Hif1RequestLogMessage(request));
            }

            var response = _innerTransport.Exchange(request, context);

            if (CommunicationOptions.Hif1LoggingEnabled)
            {
                Logs.Get(PortName).Info(new Hif1ResponseLogMessage(response));
            }

            if (context.Options.PassThrough)
            {
                return response;
            }

            // Validation needs both a positive expected length and a return code; a null expected
            // length compares false and skips it.
            if (context.Options.ExpectedResponseLength > 0 && context.Options.Hif1.HasRetCode)
            {
                ValidateResponse(request, response, context);
                // Drops the return code: [100, 0xAA, 0xBB] with expected length 3 yields [0xAA,
                // 0xBB].
                return response.Skip(1).Take(response.Length - 1).ToArray();
            }
            else
            {
                return response;
            }
        }

        private void ValidateResponse(byte[] request, byte[] response, TransportContext context)
        {
            string error;
            // A return code of 100 marks success; any other value is logged at debug level and
            // raised as TransportFailedException.
            if (response[0] != 100)
            {
                error = "Incorrect return code. Received response \"" +
                        BitConverter.ToString(response) +
                        "\" for request \"" + BitConverter.ToString(request) + "\"";
                Logs.Get(_innerTransport.PortName).Debug(error);
                throw new TransportFailedException(error);
            }

            // The expected length counts the return-code byte as well as the data.
            if (context.Options.ExpectedResponseLength != response.Length)
            {
                error = string.Format("Incorrect response length. Expected: \"{0}\"  got: \"{1}\" for request \"{2}\"",
                    context.Options.ExpectedResponseLength,
                    response.Length,
                    BitConverter.ToString(request));
                Logs.Get(_innerTransport.PortName).Debug(error);
                throw new TransportFailedException(error);
            }
        }
    }
}
