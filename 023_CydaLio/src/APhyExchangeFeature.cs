/*
 * Sends one raw APhy application command with a caller-given payload and prints the reply as hex.
 * The constructor reads the port, the command code and the payload from the parameters. Execute
 * builds a transport context from the port's process and port, the static device for that process,
 * the configured sequence number and the command code, and then runs a single exchange.
 */
using System;

using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Common;

namespace CydaLio
{
    public class APhyExchangeFeature : Feature
    {
        public string PortName { get; }
        public ushort CommandCode { get; }
        public byte[] Payload { get; }

        public APhyExchangeFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            PortName = parameters[ParameterId.Port];
            // The command code is read as hex, so "1A" gives 26. A value above FFFF makes
            // Convert.ToUInt16 throw an OverflowException.
            CommandCode = parameters.GetCustom(ParameterId.PayloadId, x => Convert.ToUInt16(x, 16));
            Payload = parameters.GetCustom(ParameterId.Payload, x => HexString.ToBytes(x, ""));
        }
        
        public override void Execute()
        {
            var portName = new APhyAppSingleSocketPortName(PortName);
            var api = new APhyAppApi(APhyAppTransport.GetOrCreate(App.PortFactory.GetInterface(portName)));
            var options = TransportContext.Create(x =>
                {
                    x.APhy.App = new APhyAppId { Process = portName.Process, Port = portName.Port };
                    x.APhy.Device = portName.Process.ToStaticDevice();
                    // When no sequence number is set, GetValueOrDefault gives 0.
                    x.APhy.SeqNum = (byte)CydaLioSettings.Current.Seq.GetValueOrDefault();
                    x.APhy.Command = CommandCode;
                }
            );

            // RunExchange gets the payload bytes and the options built above. The reply it returns
            // is printed as one hex string.
            var result = api.RunExchange(Payload, options);
            Console.WriteLine(HexString.ToHex(result, ""));
        }
    }
}
