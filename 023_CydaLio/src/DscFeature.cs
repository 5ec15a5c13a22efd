/*
 * Erases, burns or verifies a DSC flash behind the internal port of a single HIF device, depending
 * on the command. Execute loads the image, detects and validates exactly one device, runs the
 * chosen operation, and always closes the port and prints the elapsed time. Burn and verify split
 * the image into 128-byte blocks and stop at the first failing block, reporting its address and
 * size. Erase is followed by a fixed timed wait. A status line is printed whenever the step text
 * changes.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using Privito.Discovering;
using Math = System.Math;

namespace CydaLio
{
    public class DscFeature : Feature
    {
        #region Members

        /// <summary>
        /// Block size in bytes for burn and verify.
        /// </summary>
        private const int DSC_DATA_BLOCK_SIZE = 128;

        private string _currentStep = string.Empty;

        #endregion

        #region Properties

        private string FileName { get; }

        private byte InternalPort { get; }

        #endregion

        #region Construction

        /// <summary>
        /// .ctor
        /// </summary>
        public DscFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            FileName = parameters.GetFilename(ParameterId.Filename);
            // The internal port argument is parsed as a hex byte.
            InternalPort = parameters.GetCustom(ParameterId.InternalPort, t => Convert.ToByte(t, 16));
        }

        #endregion

        #region Overrides

        public override void Execute()
        {
            // The image is loaded before device detection, even for erase, so an unreadable file
            // fails before any port is opened.
            var storage = ImageBinaryStorage.Load(FileName);

            var devices = DetectDevices();
            var device = ValidateDevices(devices);
            var api = CreateHifApi(device.PortName);

            var stopwatch = Stopwatch.StartNew();
            try
            {
                Console.WriteLine("{0} started...", CommandName);

                var progress = new Progress(OnProgressChangedEx);

                switch (Parameters.Command)
                {
                    case CommandId.DscErase:
                        DscErase(api, device, progress);
                        break;
                    case CommandId.DscBurn:
                        DscBurn(api, device, storage, progress);
                        break;
                    case CommandId.DscVerify:
                        DscVerify(api, device, storage, progress);
                        break;
                    default:
                        throw new Exception("Unsupporting command for DscFeature - " + CommandName);
                }
            }
            finally
            {
                // This runs on success or failure, so the port is released and the timing printed
                // either way.
                App.PortFactory.CloseInterface(device.PortName);

                Console.WriteLine("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed, Math.Round(stopwatch.ElapsedMilliseconds / 1000f));
            }
        }

        private void DscErase(HifApi api, DeviceBarebone device, Progress progress)
        {
            // Flash init and write enable must precede the erase command.
            api.Set<DscControlLeaf>(l => l.FlashInit(InternalPort)).On(device).Execute();
            api.Set<DscControlLeaf>(l => l.EnableWrite(InternalPort)).On(device).Execute();

            progress.Report(0, "DSC flash erase");

            var eraseDuration = 3000; // msec.
            var eraseStepCount = 10;
            api.Set<DscControlLeaf>(l => l.Erase(InternalPort)).On(device).Execute();

            // Progress is driven by time, not by the device: 10 steps of 3000/10 = 300 ms report
            // 10, 20, ... 100, about three seconds in all.
            var eraseTimePassed = 10;
            while(eraseTimePassed <= 100)
            {
                System.Threading.Thread.Sleep(eraseDuration / eraseStepCount);

                progress.Report(eraseTimePassed, "DSC flash erase");

                eraseTimePassed += (100 / eraseStepCount);
            }
        }

        private void DscBurn(HifApi api, DeviceBarebone device, ImageStorage storage, Progress progress)
        {
            // Init happens once, while write enable is repeated before every block.
            api.Set<DscControlLeaf>(l => l.FlashInit(InternalPort)).On(device).Execute();

            var blockList = storage.GetBlocks(DSC_DATA_BLOCK_SIZE);

            progress.Report(0, "DSC block burned");
            var itemCounter = 1;
            foreach (var block in blockList)
            {
                try
                {
                    api.Set<DscControlLeaf>(l => l.EnableWrite(InternalPort)).On(device).Execute();
                    // Each block first sets its flash address and then sends its data.
                    api.Set<DscControlLeaf>(l => l.StartWrite(InternalPort, block.Address)).On(device).Execute();
                    api.Set<DscControlLeaf>(l => l.Write(InternalPort, block.Data)).On(device).Execute();
                }
                catch (Exception ex)
                {
                    throw new Exception($"DSC write failed. Address: 0x{block.Address:X}. BlockSize: {block.Length}.", ex);
                }

                progress.Report((int)((itemCounter / (double)blockList.Count()) * 100d), "DSC block burned");
                itemCounter++;
            }
        }

        private void DscVerify(HifApi api, DeviceBarebone device, ImageStorage storage, Progress progress)
        {
            api.Set<DscControlLeaf>(l => l.FlashInit(InternalPort)).On(device).Execute();

            var blockList = storage.GetBlocks(DSC_DATA_BLOCK_SIZE);

            progress.Report(0, "DSC block verify");
            var itemCounter = 1;
            foreach (var block in blockList)
            {
                try
                {
                    api.Set<DscControlLeaf>(l => l.StartRead(InternalPort, block.Address)).On(device).Execute();
                    // The block length is cast to a byte for the read request, and the reply data
                    // is compared byte by byte with the image.
                    var readData = api.GetP<DscControlLeaf>(l => l.Read(InternalPort, (byte)block.Length)).On(device).Execute(l => l.Data);
                    if (!block.Data.SequenceEqual(readData))
                    {
                        throw new Exception("Verify failed.");
                    }
                }
                catch (Exception ex)
                {
                    // This wraps both transport errors and a mismatch, so the first bad block ends
                    // verification.
                    throw new Exception($"DSC verify failed. Address: 0x{block.Address:X}. BlockSize: {block.Length}.", ex);
                }

                progress.Report((int)((itemCounter / (double)blockList.Count()) * 100d), "DSC block verify");
                itemCounter++;
            }
        }

        #endregion

        #region Progress event handling

        private void OnProgressChangedEx(int progress, string step)
        {
            // _currentStep starts empty, so the first report with a step text prints its status
            // header. Later reports with the same step only overwrite the percentage.
            if (step != _currentStep)
            {
                Console.WriteLine();
                Console.WriteLine("\rOperation status: '" + step + "'.");
                _currentStep = step;
            }
            Console.Write($"\rCompleted: {progress}%");
        }

        #endregion
    }
}
