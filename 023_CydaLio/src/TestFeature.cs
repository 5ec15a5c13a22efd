/*
 * Discovers chips on the port named by the Port parameter and logs each one. It then repeatedly
 * writes a random value to one fixed register of the local chip over ACMP and reads it back. Each
 * iteration's success flags, exception texts and mismatch flag go into one Statistics object, and
 * its running summary is printed after every iteration. The first command-line argument sets the
 * iteration count, which defaults to one.
 */
using System;
using System.Collections.Generic;
using ValUE.Common.Logging;
using Privito.Communication.Acmp;
using Privito.Discovering;
using Privito.Helpers;

namespace CydaLio
{
    public class TestFeature : Feature
    {
        public TestFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
        }
        public override void Execute()
        {
            var port = Execute_Discover(Parameters[ParameterId.Port]);
            foreach (var chip in port.Chips)
            {
                Logs.Get(port.Name).Info(String.Format("Detected chip {0} {1} {2}", chip.Address, chip.Family, chip.Firmware));
            }
            if (port.Chips.Count == 0)
            {
                // An empty discovery ends the feature here, before the local chip's address is
                // used.
                Logs.Default.Error("No chips detected on " + port.Name);
                return;
            }
            // If the address is not an AcmpNetworkAddress, addr is null and the next line throws.
            var addr = port.Chips.Local.Address as AcmpNetworkAddress;
            var logicalAddr = addr.LogicalAddress;
            var physicalAddr = addr.PhysicalAddress;
            var acmp = new AcmpApi(port.GetActiveTransport());
            int iters;
            // A non-numeric argument makes Int32.Parse throw; "5" gives five iterations, and "0"
            // or a negative count skips the loop.
            if (CydaLioSettings.Current.Args.Length > 0)
                iters = Int32.Parse(CydaLioSettings.Current.Args[0]);
            else
                iters = 1;
            var stats = new Statistics(true);
            for (int i = 0; i < iters; i++)
            {
                var aRandom = new Random();
                // Next(Int32.MaxValue) returns 0 to 2147483646, so the cast never wraps and the
                // value's top bit is always clear.
                uint test = (uint)aRandom.Next(Int32.MaxValue);
                const uint regAddresss = 0x80000F28;
                bool writeSuccess = false;
                bool readSuccess = false;
                bool dataMismatch = false;
                var writeExceptions = new List<String>();
                var readExceptions = new List<String>();
                try
                {
                    acmp.WriteReg(logicalAddr, physicalAddr, regAddresss, test);
                    writeSuccess = true;
                }
                catch (Exception e)
                {
                    writeExceptions.Add(e.ToString());
                    Logs.Get(acmp.PortName).Error(e);
                }
                // The read runs even if the write failed, and each step catches its own
                // exceptions, so a failing iteration is recorded and the loop goes on.
                try
                {
                    var reg = acmp.ReadReg(logicalAddr, physicalAddr, regAddresss);
                    readSuccess = true;
                    // Only reached when the read returned, so a failed read leaves dataMismatch
                    // false.
                    dataMismatch = !(test == reg);
                    var msg = dataMismatch ? "DATA MISMATCH" : "SUCCESS";
                    Console.WriteLine(String.Format("Written 0x{0:X}, read 0x{1:X}, {2}", test, reg, msg));
                }
                catch (Exception e)
                {
                    readExceptions.Add(e.ToString());
                    Logs.Get(acmp.PortName).Error(e);
                }
                stats.Append(writeSuccess, readExceptions, readSuccess, writeExceptions, dataMismatch);
                Console.WriteLine(String.Format("Iteration {0}/{1} : ", i + 1, iters) + stats.ToString());
            }

            stats.Stop();
        }
        public PortConnection Execute_Discover(string portName)
        {
            // The caller reads the discovered chips from the returned connection's Chips.
            var port = new PortConnection(portName);
            port.Discover();
            return port;
        }
    }
}
