/*
 * Reads flash from one discovered device over VCP and writes it to an Intel HEX file. The
 * constructor takes the output name, a hexadecimal bank that defaults to 0, and the command.
 * Execute prepares the output directory, picks the one healthy device, dumps a sized bank, one
 * bank or the full flash into an IHEX storage adapter, and saves the result. Dump failures are
 * printed rather than thrown. Once the API has been built, the port is closed and the elapsed time
 * printed on every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Tools.Helpers;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Discovering;
using Privito.Programming;
using CydaLio.Exceptions;

namespace CydaLio
{
    /// <summary>
    /// Feature to generate VCP flash dump.
    /// </summary>
    public class VcpDumpFeature : Feature
    {
        private CommandId _command;

        public string FileName { get; private set; }

        public uint Bank { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VcpDumpFeature" /> class.
        /// </summary>
        /// <param name="app">CydaLio application instance</param>
        /// <param name="parameters">Parameters parsed for VCP dump comand</param>
        public VcpDumpFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            FileName = parameters.GetFilename(ParameterId.Filename);
            // Bank text is hexadecimal, so "10" selects bank 16; without the parameter, bank 0 is
            // used.
            Bank = parameters.GetCustomOrDefault(ParameterId.Bank, t => Convert.ToUInt32(t, 16), 0u);
            _command = parameters.Command;
        }

        /// <summary>
        /// Executes the VCP read command
        /// </summary>
        public override void Execute()
        {
            // A name ending in a directory separator, such as "out/", has an empty file part and
            // is rejected before any device is touched.
            if (String.IsNullOrEmpty(Path.GetFileName(FileName)))
            {
                throw new CommandLineException("Invalid out file name: " + FileName);
            }

            var dir = Path.GetDirectoryName(FileName);
            // An empty directory part means the current directory, which needs no creation.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var discoveredDevices = DetectDevices();
            var device = ValidateDevices(discoveredDevices);

            var api = new VcpProgrammingApi(CreateHifApi(device.PortName))
            {
                BlockSize = CydaLioSettings.Current.BlockSize,
                PollingEnabled = false
            };

            var stopwatch = Stopwatch.StartNew();
            try
            {
                Console.WriteLine(_command.ToString() + " started...");

                var progress = new Progress(OnProgressChanged);
                var storage = new ImageStorageAdapter(
                    new ImageIhexStorage(),
                    0xFFFF,
                    ImageStorageByteOrder.BigEndian);
                storage.SetPath(FileName);
                
                // A configured bank size takes priority over the command and passes that size to
                // Dump for the selected bank, whether the command was a bank dump or a full dump.
                if (CydaLioSettings.Current.BankSize != null)
                {
                    api.Dump(
                        device,
                        storage,
                        (byte) Bank,
                        (uint) CydaLioSettings.Current.BankSize,
                        DumpMode.EntireBank,
                        progress);
                }
                else
                {
                    switch (_command)
                    {
                        case CommandId.VcpDump:
                            api.DumpBank(device, storage, Bank, DumpMode.EntireBank, progress);
                            break;
                        case CommandId.VcpFullDump:
                            api.DumpFull(device, storage, progress);
                            break;
                        default:
                            throw new Exception(String.Format("Command {0} or {1} expected.",
                                CommandId.VcpFullDump, CommandId.VcpDump));
                    }
                }

                // Save runs only after the dump call has returned without an exception.
                storage.Save(FileName);
            }
            catch (Exception ex)
            {
                // Only the message is printed and Execute returns normally, so callers do not see
                // dump failures as exceptions; errors raised before this try, such as in device
                // validation, still propagate.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                App.PortFactory.CloseInterface(device.PortName);
                // Seconds are rounded with Math.Round's default half-to-even rule, so 2500 ms
                // prints 2 and 3500 ms prints 4.
                Console.WriteLine("\r\nTime elapsed:\t{0}\t{1} sec", stopwatch.Elapsed,
                    Math.Round((stopwatch.ElapsedMilliseconds/1000f)));
            }
        }

        /// <summary>
        /// Validates discovered devices to match the selected feature
        /// </summary>
        /// <param name="discoveredDevices">Discovered devices during the operation of SEARCH command</param>
        /// <returns>The only system device that matches ValUe Cmd feature criterion.</returns>
        protected override DeviceBarebone ValidateDevices(
            System.Collections.Generic.List<DeviceBarebone> discoveredDevices)
        {
            // Devices that reported a discovery error are ignored; exactly one healthy device must
            // remain, otherwise the user is told to pick one by port.
            var properDevices = discoveredDevices.Where(x => x.DiscoveryError == null).ToList();
            if (properDevices.Count == 0)
            {
                throw new NoSuitableDeviceFound("No device detected.");
            }

            if (properDevices.Count > 1)
            {
                throw new NoSuitableDeviceFound("More than one device detected. Use u<PortNumber> or i<PortNumber> to select.");
            }

            return properDevices[0];
        }

        private void OnProgressChanged(int progress, string step = null)
        {
            // The carriage return moves back to the start of the line, so each percentage
            // overwrites the previous one; the step text is ignored.
            Console.Write("\r{0}%", progress);
        }
    }
}
