/*
 * Erases flash on one VCP device using sector, smart, full or single-bank erase. The constructor
 * decodes the command's arguments into a bank number, an image file name, a sector count and a
 * smart flag. Execute turns these into one erase mode, loading the image when the bank has to be
 * taken from it, then filters the devices and runs the matching programming API call.
 * ValidateDevices uses Image, when it is set, to match device family and side, so the image must
 * be loaded before devices are validated.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Tools.Helpers;
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication;
using Privito.Discovering;
using Privito.Images;
using Privito.Programming;
using CydaLio.Exceptions;

namespace CydaLio
{
    /// <summary>
    /// Feature to Erase chip via VCP.
    /// </summary>
    public class VcpEraseFeature : FlashImageFeature
    {
        private bool IsFullErase { get; set; }

        private bool IsSectorsErase { get; set; }

        /// <summary>
        /// Taken from settings; a sector erase without it starts at address 0.
        /// </summary>
        private uint? StartAddress { get; set; }

        private bool UseSmartErase { get; set; }
        
        //number of sectors when command == VcpErase
        // applicable only for oregon fw, null if not applicable
        private ushort? SectorsCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VcpEraseFeature" /> class.
        /// </summary>
        /// <param name="app">CydaLio application instance</param>
        /// <param name="parameters">Parameters parsed for dump erase comand</param>
        public VcpEraseFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            StartAddress = CydaLioSettings.Current.StartAddress;
            if (parameters.Command == CommandId.VcpErase)
            {
                var param = parameters.GetCustomOrDefault(ParameterId.FilenameOrBank, p => p, String.Empty);
                uint bankNumber;
                // Bank text is parsed as decimal, and only "0xff" or "ff", in any case, is read as
                // hex, so "0x10" is treated as an image file name.
                if (UInt32.TryParse(param, out bankNumber))
                {
                    BankNumber = bankNumber;
                }
                else if (param.ToLower().Equals("0xff") || param.ToLower().Equals("ff"))
                {
                    BankNumber = 0xFF;
                }
                else
                {
                    ImageFileName = param;
                }
                int s = parameters.GetIntOrDefault(ParameterId.Size);
                // A size of 0 leaves SectorsCount null, so Execute does not choose sector erase.
                SectorsCount = s == 0 ? null : (ushort?)s;
            }
            else if (parameters.Command == CommandId.VcpEraseSmart)
            {
                ImageFileName = parameters.GetCustomOrDefault(
                    ParameterId.Filename,
                    p => p,
                    String.Empty);
                BankNumber = parameters.GetCustomOrDefault(
                    ParameterId.Bank,
                    s =>
                    {
                        uint n;
                        // A bank that is not a decimal number leaves BankNumber null, so Execute
                        // takes the bank from the image.
                        return uint.TryParse(s, out n) ? n : (uint?) null;
                    }, null);
                UseSmartErase = true;
            }
        }

        public override void Execute()
        {
            if (UseSmartErase)
            {
                // Smart erase always loads the image, even when a bank number was given.
                Image = ImageBarebone.Load(ImageFileName);
            }

            if (BankNumber == null)
            {
                Image = Image ?? ImageBarebone.Load(ImageFileName);
                // For families where IsHdbtGen3 is true, an image that is not multiple cannot
                // supply the bank and is refused.
                if (Image.Family.IsHdbtGen3() && !Image.IsMultiple)
                {
                    throw new ArgumentException("Could not detect bank number from image file.");
                }

                var bankImage = Image as SingleImage;
                // Smart erase takes the image's bank. A single image for bank 0, or a multiple
                // image, means full erase. Any other single image, for example one for bank 2,
                // gives a bank erase of bank 2. When the image is not a SingleImage, bankImage is
                // null, and so is the bank taken from it.
                if (UseSmartErase || !((bankImage != null && bankImage.BankNumber == 0) || Image.IsMultiple))
                {
                    BankNumber = bankImage?.BankNumber;
                }
                else
                {
                    IsFullErase = true;
                }
            }
            else if (SectorsCount != null)
            {
                IsSectorsErase = true;
            }
            else
            {
                // Bank 0 and bank 0xFF both mean full erase; any other bank is erased on its own.
                IsFullErase = BankNumber == 0 || BankNumber == 0xFF;
            }

            var discoveredDevices = DetectDevices();
            var device = ValidateDevices(discoveredDevices);

            var api = new VcpProgrammingApi(CreateHifApi(device.PortName))
            {
                PollingEnabled = false
            };
            var stopwatch = Stopwatch.StartNew();
            try
            {
                Console.WriteLine("ERASE started...");
                var progress = new Progress(OnProgressChanged);

                // The modes are tried in this order, so smart erase is chosen over full erase when
                // a smart command was given bank 0.
                if (IsSectorsErase)
                {
                    var sectors = new[]
                    {
                        new SectorsBlockInfo()
                        {
                            StartAddress = StartAddress.GetValueOrDefault(),
                            SectorsCount = SectorsCount.Value
                        }
                    };
                    // The bank is narrowed to a byte for the sector call.
                    api.EraseSectors(device, (byte) BankNumber.Value, sectors, progress);
                }
                else if (UseSmartErase)
                {
                    // The image is set to the chosen bank before the smart erase uses it.
                    Image.SetBank(BankNumber.Value);
                    api.EraseSmart(device, progress, System.Threading.CancellationToken.None, Image);
                }
                else if (IsFullErase)
                {
                    api.EraseFull(device, progress);
                }
                else
                {
                    api.EraseBank(device, BankNumber.Value, progress);
                }
            }
            finally
            {
                // There is no catch here: erase failures propagate to the caller after the port is
                // closed and the time printed.
                App.PortFactory.CloseInterface(device.PortName);
                Console.WriteLine(String.Format("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed,
                    Math.Round((stopwatch.ElapsedMilliseconds/1000f))));
            }
        }

        /// <summary>
        /// Validates discovered devices to match the selected feature
        /// </summary>
        /// <param name="devices">Discovered devices during the operation of SEARCH command</param>
        /// <returns>The only system device that matches ValUe Cmd feature criterion.</returns>
        protected override DeviceBarebone ValidateDevices(System.Collections.Generic.List<DeviceBarebone> devices)
        {
            // Force mode skips all filtering here and leaves device selection to the base
            // validation.
            if (!CydaLioSettings.Current.ForceModeEnabled)
            {
                if (Image != null)
                {
                    Expression<Func<DeviceBarebone, bool>> predicate = PredicateBuilder.NewPredicate<DeviceBarebone>();
                    predicate = PredicateBuilder.And(predicate, p => p.Firmware != null);
                    predicate = PredicateBuilder.And(predicate, p => p.Firmware.Family == Image.Family);
                    // With an image, a device must report firmware whose family matches the image
                    // and a chip side equal to the image side.
                    predicate = PredicateBuilder.And(predicate, p => p.ChipSide == Image.Side);

                    devices = devices.AsQueryable()
                        .Where(predicate)
                        .ToList();
                }
                else
                {
                    // Without an image, any device that reports firmware passes.
                    Expression<Func<DeviceBarebone, bool>> predicate = PredicateBuilder.NewPredicate<DeviceBarebone>();
                    predicate = PredicateBuilder.And(
                        predicate,
                        p => p.Firmware != null);

                    devices = devices.AsQueryable()
                        .Where(predicate)
                        .ToList();
                }

                if (!devices.Any())
                {
                    throw new Exception("No devices matching given criteria were found.");
                }
            }
            return base.ValidateDevices(devices);
        }
    }
}
