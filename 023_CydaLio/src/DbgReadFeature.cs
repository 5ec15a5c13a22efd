/*
 * Reads 32-bit debug registers from the first port matching the port mask and prints each value as
 * eight hex digits. Addresses come from the variable arguments as '|'-separated hex strings, and
 * all of them are parsed before any register is read. Failures inside the main try are printed as
 * a one-line message rather than thrown.
 */
using System;
using System.Linq;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Communication.Utils;
using SystemCmd = System.Console;

namespace CydaLio
{
    public class DbgReadFeature : Feature
    {
        #region Properties

        private string TargetAddresses { get; }

        #endregion

        #region Construction

        /// <summary>
        /// .ctor
        /// </summary>
        public DbgReadFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            TargetAddresses = parameters[ParameterId.VariableArguments];
        }

        #endregion

        #region Overrides
        
        public override void Execute()
        {
            var progress = new Progress(OnProgressChanged);

            // First() throws if no port matches the mask; this happens outside the try, so the
            // exception reaches the caller.
            var portName = DeviceDetector.GetPortNamesByArgPrefix(PortMask, this).First();
            var api = CreateDbgApi(portName);

            SystemCmd.WriteLine(CommandName + " started...");
            try
            {
                if (!string.IsNullOrEmpty(TargetAddresses))
                {
                    var addresses = new System.Collections.Generic.List<UInt32>();
                    foreach (var targetAddress in TargetAddresses.Split('|'))
                    {
                        if (!string.IsNullOrEmpty(targetAddress))
                        {
                            // Short addresses are right-aligned in a zeroed four-byte buffer, so
                            // "1A2B" becomes 00 00 1A 2B before conversion. A value longer than
                            // four bytes makes the copy throw, which the outer catch reports.
                            var source = targetAddress.Trim().HexToBytes();
                            var extendedAddress = new byte[4];
                            Buffer.BlockCopy(source, 0, extendedAddress, 4 - source.Length, source.Length);
                            addresses.Add(Packer.GetUInt32(extendedAddress, 0));
                        }
                    }
                    foreach (var address in addresses)
                    {
                        try
                        {
                            var readValue = api.ReadReg(address);

                            SystemCmd.WriteLine($"0x{readValue:X8}");
                        }
                        catch (Exception ex)
                        {
                            // The wrap adds the failing address, and the outer catch then prints
                            // it; later addresses are not read.
                            throw new Exception($"Read register failed. Address: 0x{address:X8}", ex);
                        }
                    }

                    // Progress is reported only once, after every register has been read.
                    progress.Report(100);
                }
                else
                {
                    throw new NotImplementedException("Incorrect input parameters");
                }
            }
            catch (Exception ex)
            {
                SystemCmd.WriteLine(CommandName + " Failed. Reason: " + ExceptionFormatter.FormatShort(ex, false));
            }
        }

        #endregion

        #region Progress event handling

        private void OnProgressChanged(int progress, string step = null)
        {
            // The carriage return keeps the percentage on one console line; the step text is
            // ignored.
            SystemCmd.Write($"\r{progress}%");
        }

        #endregion

    }
}
