/*
 * Sends a raw hex payload to a single port and prints the hex response. The constructor rejects
 * autodetection and captures the configured transport type. Execute resolves the port, opens the
 * interface, and builds a transport through CreateTransport. It then exchanges the data with
 * pass-through and raw payload options, prints the reply and closes the interface.
 */
using System.Linq;
using Privito.Common;
using Privito.Common.Converters;
using Privito.Communication;
using Privito.Communication.Vcp;
using StringExtensions = Privito.Common.StringExtensions;

namespace CydaLio
{
  public class RawFeature : Feature
  {
    private TransportType? TransportType { get; set; }

    public RawFeature(CydaLioApp app, FeatureParameters parameters)
      : base(app, parameters)
    {
      // A raw exchange needs one concrete port, so autodetection arguments are refused before any
      // port is opened.
      if (_portArgument.IsAutodetection)
      {
        throw new System.Exception("Automative mode is not supported for RAW command");
      }

      TransportType = CydaLioSettings.Current.TransportType;
    }

    public override void Execute()
    {
      // First() takes the first matching port name and throws InvalidOperationException when none
      // match.
      var port = DeviceDetector.GetPortNamesByArgPrefix(Parameters[ParameterId.Port], this).First();
      var data = Parameters[ParameterId.RawData].HexToBytes();
      // When no expected length is given, it defaults to 0.
      var expectedResponseLength = Parameters.GetIntOrDefault(ParameterId.ExpectedResponseLength);
      var physicalPort = App.PortFactory.GetInterface(port);
      var transport = CreateTransport(physicalPort);
      var transportContext = TransportContext.Create(opt =>
      {
        opt.ExpectedResponseLength = expectedResponseLength;
        opt.PassThrough = true;
        opt.Vcp.PayloadType = VcpTransportPayloadType.Raw;
      })
        .ApplyCommunicationOptions(physicalPort.Definition);
      var response = transport.Exchange(data, transportContext);
      System.Console.WriteLine(response.ToHexString(""));
      // Closes the interface opened through PortFactory earlier in Execute.
      App.PortFactory.CloseInterface(port);
    }

    private ITransport CreateTransport(IInterface port)
    {
      var transportHub = TransportHub.GetOrCreate(port);
      // With no configured type, UART defaults to RIF and every other interface to NONE.
      var transportType = TransportType ?? (port.Type == InterfaceType.Uart ? CydaLio.TransportType.RIF : CydaLio.TransportType.NONE);

      switch (transportType)
      {
        // NONE picks the bare protocol for the interface: Zero for UART and I2C for I2C. Other
        // interface types are refused.
        case CydaLio.TransportType.NONE:
          switch (port.Type)
          {
            case InterfaceType.Uart:
              return transportHub.GetTransport(Privito.Communication.ProtocolType.Zero);

            case InterfaceType.I2C:
              return transportHub.GetTransport(Privito.Communication.ProtocolType.I2C);

            default:
              throw new System.Exception("There is no raw transport for selected interface.");
          }
          
        case CydaLio.TransportType.RIF:
          if (port.Type == InterfaceType.Uart)
            return transportHub.GetTransport(Privito.Communication.ProtocolType.RIF);

          throw new System.Exception("RIF transport can be used with UART port only.");
          
        // VCP is returned whatever the interface type.
        case CydaLio.TransportType.VCP:
          return transportHub.GetVcpTransport();
          
        default:
          throw new System.Exception($"Unknown {TransportType} enum member: {TransportType}.");
      }
    }
  }
}
