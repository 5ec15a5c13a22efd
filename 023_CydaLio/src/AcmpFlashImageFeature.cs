/*
 * Verifies a firmware image against an ACMP device through a VA7031 programming API. AcmpVerify is
 * the only command accepted. The constructor reads the image file name, the port and a three-part
 * hex device address. From that address it builds a bare device with an ACMP network address.
 * Execute loads the image and opens the port. It sets up the programming API with the EEPROM
 * address and the configured block size, and runs the verify. Afterwards it always closes the port
 * and prints the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Privito.Common;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Discovering;
using Privito.Images;
using Privito.Programming;

namespace CydaLio
{
    public class AcmpFlashImageFeature : FlashImageFeature
    {
        public string PortName { get; }
        public byte PhysicalAddress { get; }
        public byte LogicalAddress { get; }
        public byte EepromAddress { get; }
        public DeviceBarebone Device { get; }

        public AcmpFlashImageFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            ImageFileName = parameters.GetFilename(ParameterId.Filename);

            PortName = parameters[ParameterId.Port];

            // The parts here come in the order physical, logical, EEPROM, which differs from
            // AcmpExchangeFeature's logical-then-physical order. For example, "10-20-50" gives
            // physical 16, logical 32 and EEPROM 80. Fewer than three parts throws.
            var deviceParameter = parameters.GetCustom(ParameterId.DeviceAddress, x => x).Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            PhysicalAddress = Convert.ToByte(deviceParameter[0], 16);
            LogicalAddress = Convert.ToByte(deviceParameter[1], 16);
            EepromAddress = Convert.ToByte(deviceParameter[2], 16);

            Device = new DeviceBarebone(new AcmpNetworkAddress(LogicalAddress, PhysicalAddress));
        }

        public override void Execute()
        {
            Image = ImageBarebone.Load(ImageFileName);
            var portName = new AcmpPortName(PortName);
            // The EEPROM address and block size are set on the API before any call. Verify uses
            // them when it reads back the device.
            var api = new AcmpVa7031ProgrammingApi(new AcmpApi(new AcmpTransport(App.PortFactory.GetInterface(portName))))
            {
                EepromAddress = EepromAddress,
                BlockSize = CydaLioSettings.Current.BlockSize
            };

            var stopwatch = Stopwatch.StartNew();

            try
            {
                Console.WriteLine(OperationName + " started...");
                var progress = new Progress(OnProgressChanged);

                // Any command other than AcmpVerify throws here, after the interface has already
                // been opened, so the finally block releases it.
                if (Command == CommandId.AcmpVerify)
                {
                    api.Verify(Device, Image, progress, CancellationToken.None);
                }
                else
                {
                    throw new Exception(string.Format("Operation {0} is not supported.", Command));
                }
            }
            finally
            {
                App.PortFactory.CloseInterface(portName);
                Console.WriteLine(string.Format("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed, Math.Round(stopwatch.ElapsedMilliseconds / 1000.0f)));
            }
        }
    }
}
