/*
 * Runs the burn, smart-burn, verify, load and IRAM-write commands through a VcpProgrammingApi.
 * Execute loads the image with ImageBarebone.Load and applies an optional bank override. It then
 * detects devices and narrows them to the one to use, and opens a HIF API on that device's port.
 * It runs the command with progress reporting, and in a finally block closes the port and prints
 * the elapsed time. ValidateDevices needs Image to be set already, because the filter compares
 * devices against the image's family and side.
 */
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication;
using Privito.Discovering;
using Privito.Images;
using Privito.Programming;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace CydaLio
{
    public class VcpFlashImageFeature : FlashImageFeature
    {
        public VcpFlashImageFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            ImageFileName = parameters.GetFilename(ParameterId.Filename);
            // The bank is parsed as hex; when the parameter is absent it stays null, so the bank
            // read from the image is kept.
            BankNumber = parameters.GetCustomOrDefault(ParameterId.Bank, t => (uint?)Convert.ToUInt32(t, 16), null);
        }

        public override void Execute()
        {
            Image = ImageBarebone.Load(ImageFileName);
            if (BankNumber != null)
            {
                // Applied after loading, so it replaces whatever bank GetImageInfo found.
                Image.SetBank((uint)BankNumber);
            }

            var foundDevices = DetectDevices();
            var deviceToInteractWith = ValidateDevices(foundDevices);

            // Block size comes from settings. Both burn commands share the Burn call, and only
            // VcpBurnSmart turns smart burning on.
            var programmingApi = new VcpProgrammingApi(CreateHifApi(deviceToInteractWith.PortName))
            {
                BlockSize = CydaLioSettings.Current.BlockSize,
                UseSmartBurn = Parameters.Command == CommandId.VcpBurnSmart
            };

            var timer = Stopwatch.StartNew();
            try
            {
                Console.WriteLine(OperationName + " started...");
                switch (Command)
                {
                    case CommandId.VcpBurn:
                    case CommandId.VcpBurnSmart:
                    {
                            // Burn and verify report through OnProgressChanged, while load and
                            // write use OnProgressChangedEx.
                            var progressBurn = new Progress(OnProgressChanged);
                            programmingApi.Burn(deviceToInteractWith, Image, progressBurn, CancellationToken.None);
                    }
                    break;

                    case CommandId.VcpVerify:
                    {
                            var progressVerify = new Progress(OnProgressChanged);
                            programmingApi.Verify(deviceToInteractWith, Image, progressVerify, CancellationToken.None);
                    }
                    break;

                    case CommandId.VcpLoad:
                    {
                            var progressLoad = new Progress(OnProgressChangedEx);
                            programmingApi.Load(deviceToInteractWith, Image, progressLoad, CancellationToken.None);
                    }
                    break;

                    case CommandId.IramWrite:
                    {
                            var progressWrite = new Progress(OnProgressChangedEx);
                            programmingApi.Write(deviceToInteractWith, Image, progressWrite, CancellationToken.None);
                    }
                    break;

                    default:
                        // Unsupported commands throw inside the try, so the port is still closed
                        // and the time is still printed.
                        throw new Exception($"Operation {Command} is not supported.");
                }
            }
            finally
            {
                App.PortFactory.CloseInterface(deviceToInteractWith.PortName);
                // Prints the elapsed TimeSpan and then whole seconds; for example, 2700 ms becomes
                // 2.7 and then 3.
                Console.WriteLine($"\r\nTime elapsed:\t{timer.Elapsed}\t{Math.Round((timer.ElapsedMilliseconds / 1000f))} sec");
            }
        }

        protected override DeviceBarebone ValidateDevices(List<DeviceBarebone> devices)
        {
            // In force mode the filter is skipped and every detected device goes to the base
            // validation.
            if (!CydaLioSettings.Current.ForceModeEnabled)
            {
                // The null-firmware check comes first, and AndAlso short-circuits, so
                // Firmware.Family is never read on a device without firmware.
                Expression<Func<DeviceBarebone, bool>> predicate =
                    PredicateBuilder.NewPredicate<DeviceBarebone>()
                        .And(p => p.Firmware != null)
                        .And(p => p.Firmware.Family == Image.Family)
                        .And(p => p.ChipSide == Image.Side);
                // AsQueryable lets the combined expression tree be compiled and applied to the
                // in-memory list.
                devices = devices.AsQueryable().Where(predicate).ToList();

                if (!devices.Any())
                {
                    var deviceParameters = $"Family: {Image.Family}, Side: {Image.Side}";
                    // The message names the image's family and side so the mismatch can be seen.
                    throw new Exception($"No devices matching '{deviceParameters}' were found.");
                }
            }

            // The base class makes the final choice among the remaining devices.
            return base.ValidateDevices(devices);
        }
    }
}
