/*
 * Burns, verifies or loads a firmware image on a device over an APhy application single-socket
 * port. The choice comes from the inherited Command. The constructor keeps the image file name, an
 * optional bank number and a bare device built from the port. Execute loads the image and applies
 * the bank if one was given. It then opens the interface, registers for event 38 and sends
 * ClientReady, treating a ClientReady failure as harmless. Next it runs the chosen programming
 * operation. Whatever the outcome, it closes the port and prints the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Privito.Common;
using Privito.Communication;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using Privito.Images;
using Privito.Programming;

namespace CydaLio
{
    public class APhyFlashImageFeature : FlashImageFeature
    {
        public DeviceBarebone Device { get; }

        public APhyFlashImageFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            ImageFileName = parameters.GetFilename(ParameterId.Filename);
            // The bank is optional hex text. When it is absent, BankNumber stays null and Execute
            // leaves the image's bank unchanged.
            BankNumber = parameters.GetCustomOrDefault(ParameterId.Bank, x => (uint?)Convert.ToUInt32(x, 16), null);

            var portName = new APhyAppSingleSocketPortName(parameters[ParameterId.Port]);
            var networkAddress = new APhyNetworkAddress(portName.Process);
            Device = new DeviceBarebone(networkAddress) { PortName = portName };
        }
        
        public override void Execute()
        {
            // The image is loaded before the port is opened. A bad file fails here, before any
            // interface is acquired.
            Image = ImageBarebone.Load(ImageFileName);
            if (BankNumber != null)
            {
                Image.SetBank(BankNumber.Value);
            }
            
            var portName = new APhyAppSingleSocketPortName(Device.PortName);
            var api = new APhyAppApi(APhyAppTransport.GetOrCreate(App.PortFactory.GetInterface(portName)));
            // The block size comes from the current settings, so each run can change the transfer
            // chunk size.
            var programmer = new APhyAppProgrammingApi(api) { BlockSize = CydaLioSettings.Current.BlockSize };

            var stopwatch = Stopwatch.StartNew();
            
            try
            {
                Console.WriteLine(OperationName + " started...");
                var progress = new Progress(OnProgressChanged);

                api.Run<RegisterToEventCommand>(x => { x.Init(38u); }).On(Device).Execute();
                
                // A ClientReady exception is caught and logged in short form, and programming goes
                // on. RegisterToEvent above has no such guard, so its failure ends the run.
                try
                {
                    api.Run<ClientReadyCommand>().On(Device).Execute();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Client ready failed (expected behavior). " + ExceptionFormatter.FormatShort(ex, false));
                }

                // Only the APhyBurn, APhyVerify and APhyLoad commands are handled. Any other
                // command throws inside the try, so the port is still closed.
                switch (Command)
                {
                    case CommandId.APhyBurn:
                        programmer.Burn(Device, Image, progress, CancellationToken.None);
                        break;
                    case CommandId.APhyVerify:
                        programmer.Verify(Device, Image, progress, CancellationToken.None);
                        break;
                    case CommandId.APhyLoad:
                        programmer.Load(Device, Image, progress, CancellationToken.None);
                        break;
                    default:
                        throw new Exception(string.Format("Operation {0} is not supported.", Command));
                }
            }
            finally
            {
                App.PortFactory.CloseInterface(Device.PortName);
                Console.WriteLine(string.Format("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed, Math.Round(stopwatch.ElapsedMilliseconds / 1000.0f)));
            }
        }
    }
}
