/*
 * Writes one 32-bit value to an ACMP register, with address and value both read as hex. It prints
 * "Result: Success", or prints "Result: Fail" and rethrows the write error.
 */
using System;
using Privito.Communication.Acmp;

namespace CydaLio
{
    public class AcmpWriteFeature : AcmpExchangeFeature
    {
        public uint RegAddress { get; }
        public uint RegValue { get; }

        public AcmpWriteFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            RegAddress = parameters.GetCustom<uint>(ParameterId.RegAddress, x => Convert.ToUInt32(x, 16));
            // The value is read as hex, so "FF" writes 255, and text over FFFFFFFF throws an
            // OverflowException.
            RegValue = parameters.GetCustom<uint>(ParameterId.RegValue, x => Convert.ToUInt32(x, 16));
        }

        protected override void ExecuteInner(AcmpApi api)
        {
            try
            {
                api.WriteReg(LogicalAddress, PhysicalAddress, RegAddress, RegValue);
                Console.WriteLine(RESULT_SUCCESS);
            }
            catch
            {
                // The fail line goes out first, and then the original exception propagates with
                // its stack intact.
                Console.WriteLine(RESULT_FAIL);
                throw;
            }
        }
    }
}
