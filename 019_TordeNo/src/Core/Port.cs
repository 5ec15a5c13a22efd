/*
 * Wraps one named port and opens its interface and transports lazily, on the first Exchange or
 * firmware log request. Exchange parses the requested protocol for the interface type, picks the
 * matching transport from the shared TransportHub and sends the payload with a context built from
 * the request. Close releases the interface through the factory and clears the open flag, so the
 * next call opens it again. Firmware logs are available only for UART ports.
 */
using System;
using Privito.Communication;
using Privito.Communication.Logger;
using Privito.Communication.Rif;
using Privito.Communication.Server;
using TordeNo.Commands;

namespace TordeNo.Core
{
    /// <summary>
    /// Represents exchange interface regardless of real interface type
    /// Properly encapsulates interface and transport classes
    /// 
    /// Designed to avoid direct creation of interface and transport object, and their configuration
    /// Designed to avoid access to serial port objects and avoid collisions between different interface access
    /// Interface and transports are created and modified on demand
    /// </summary>
    public class Port : IFirmwareLogsProvider
    {
        /// <summary>
        /// Set by Open and cleared by Close; while it is true, Interface and Transports are reused.
        /// </summary>
        bool IsOpened;

        IInterface Interface { get; set; }

        TransportHub Transports { get; set; }

        public PortName Name { get; }

        /// <summary>
        /// Taken from the name, so the type is known before the port is ever opened.
        /// </summary>
        public InterfaceType Type
        {
            get { return Name.Interface; }
        }

        public Port(string name)
        {
            Name = PortName.Create(name);
            IsOpened = false;
        }

        void Open()
        {
            if (!IsOpened)
            {
                Interface = InterfaceFactory.Instance.GetInterface(Name);
                Transports = TransportHub.GetOrCreate(Interface.Name);
                
                IsOpened = true;
            }
        }

        public void Close()
        {
            InterfaceFactory.Instance.CloseInterface(Name);
            IsOpened = false;
        }

        public byte[] Exchange(ExchangeInfo info)
        {
            Open();

            var protocol = ServerUtils.ParseProtocol(Interface.Type, info.Protocol);
            var transport = Transports.GetTransport(protocol);

            // Pass-through mode and a Rif VCP payload are always set, and the port's own
            // communication options are then applied to this context by name.
            var context = TransportContext
                .Create(options => 
                {
                    options.ExpectedResponseLength = info.ExpectedResponseLength;
                    options.Rate = info.Rate;
                    options.PassThrough = true;
                    options.Vcp.PayloadType = Privito.Communication.Vcp.VcpTransportPayloadType.Rif;
                })
                .ApplyCommunicationOptions(Name);

            return transport.Exchange(info.Payload, context);
        }

        string IFirmwareLogsProvider.PortName => (string)Name;

        public DateTime GetLastTimestamp()
        {
            Open();
            // Any other interface type throws ArgumentException, after the interface has already
            // been opened.
            if (Interface.Type == InterfaceType.Uart)
                return RifTransport.GetOrCreate(Name).GetLastTimestamp();

            throw new ArgumentException($"Invalid interface to get firmware logs last timestamp - '{Interface.Type}'");
        }

        public FirmwareLogMessage[] GetLogs(DateTime timestamp)
        {
            Open();
            if (Interface.Type == InterfaceType.Uart)
                return RifTransport.GetOrCreate(Name).GetLogs(timestamp);

            throw new ArgumentException($"Invalid interface to get firmware logs - '{Interface.Type}'");
        }
    }
}
