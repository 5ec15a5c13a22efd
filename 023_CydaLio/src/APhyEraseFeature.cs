/*
 * Erases a device's whole flash over an APhy application single-socket port. The constructor
 * parses the port parameter and builds a bare device whose network address comes from the port's
 * process part. Execute opens the interface and sends RegisterToEventCommand initialized with 38,
 * then ClientReadyCommand, then EraseFull, with progress shown on the console. The finally block
 * closes the interface and prints the elapsed time, whether the erase worked or not.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Privito.Common;
using Privito.Communication;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using Privito.Programming;

namespace CydaLio
{
    public class APhyEraseFeature : Feature
    {
        public DeviceBarebone Device { get; }

        /// <summary>
        /// The port text must parse as an APhyAppSingleSocketPortName. The device keeps that port
        /// name so Execute can reopen the same interface.
        /// </summary>
        public APhyEraseFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            var portName = new APhyAppSingleSocketPortName(parameters[ParameterId.Port]);
            var networkAddress = new APhyNetworkAddress(portName.Process);

            Device = new DeviceBarebone(networkAddress) { PortName = portName };
        }

        public override void Execute()
        {
            var portName = new APhyAppSingleSocketPortName(Device.PortName);
            var api = new APhyAppApi(APhyAppTransport.GetOrCreate(App.PortFactory.GetInterface(portName)));
            var programmer = new APhyAppProgrammingApi(api);

            var stopwatch = Stopwatch.StartNew();

            try
            {
                Console.WriteLine("ERASE started...");
                var progress = new Progress(OnProgressChanged);

                // These two commands run before EraseFull. If either throws, the erase is skipped,
                // but the finally block still closes the port.
                api.Run<RegisterToEventCommand>(x => { x.Init(38u); }).On(Device).Execute();
                api.Run<ClientReadyCommand>().On(Device).Execute();
                programmer.EraseFull(Device, progress, CancellationToken.None);
            }
            finally
            {
                App.PortFactory.CloseInterface(Device.PortName);
                // The seconds figure is rounded from a float. For example, 2500 ms gives 2.5,
                // which Math.Round turns into 2 because it rounds a midpoint to the even number.
                Console.WriteLine(string.Format("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed, Math.Round(stopwatch.ElapsedMilliseconds / 1000.0f)));
            }
        }

        protected void OnProgressChanged(int progress, string step = null)
        {
            // The leading carriage return rewrites the same console line, so only the latest
            // percentage shows. The step text is ignored.
            Console.Write("\r{0}%", progress);
        }
    }
}
