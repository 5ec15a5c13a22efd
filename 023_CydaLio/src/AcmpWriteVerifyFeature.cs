/*
 * Writes a 32-bit value to an ACMP register and then reads it back to check it. Each step prints
 * its own success or fail line. A failed write rethrows at once and skips the read-back.
 */
using System;
using Privito.Communication.Acmp;

namespace CydaLio
{
    public class AcmpWriteVerifyFeature : AcmpExchangeFeature
    {
        public uint RegAddress { get; }
        public uint RegValue { get; }

        public AcmpWriteVerifyFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            RegAddress = parameters.GetCustom<uint>(ParameterId.RegAddress, x => Convert.ToUInt32(x, 16));
            RegValue = parameters.GetCustom<uint>(ParameterId.RegValue, x => Convert.ToUInt32(x, 16));
        }

        protected override void ExecuteInner(AcmpApi api)
        {
            try
            {
                api.WriteReg(LogicalAddress, PhysicalAddress, RegAddress, RegValue);
                Console.WriteLine(RESULT_WRITE_SUCCESS);
            }
            catch
            {
                Console.WriteLine(RESULT_WRITE_FAIL);
                throw;
            }

            // A mismatch is thrown inside this try, so it too prints the verify-fail line before
            // propagating. For example, writing 1 and reading back 0 reports "Expected: 00000001.
            // Actual: 00000000."
            try
            {
                var value = api.ReadReg(LogicalAddress, PhysicalAddress, RegAddress);
                if (RegValue != value)
                {
                    throw new Exception(string.Format("Unexpected register value. Expected: {0:X8}. Actual: {1:X8}.", RegValue, value));
                }
                Console.WriteLine(RESULT_VERIFY_SUCCESS);
            }
            catch
            {
                Console.WriteLine(RESULT_VERIFY_FAIL);
                throw;
            }
        }
    }
}
