/*
 * Reads one 32-bit ACMP register at a hex address and prints "Result: Success" followed by the
 * value, or "Result: Fail" before rethrowing. The optional Size parameter is parsed but not passed
 * to ReadReg.
 */
using System;
using Privito.Communication.Acmp;

namespace CydaLio
{
    public class AcmpReadFeature : AcmpExchangeFeature
    {
        public uint RegAddress { get; }
        public ushort? Size { get; }

        public AcmpReadFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters)
        {
            RegAddress = parameters.GetCustom<uint>(ParameterId.RegAddress, x => Convert.ToUInt32(x, 16));
            // Size is read as decimal text, unlike the hex register address, and is null when the
            // parameter is absent.
            Size = parameters.GetCustomOrDefault(ParameterId.Size, x => (ushort?)Convert.ToUInt16(x), null);
        }
        
        protected override void ExecuteInner(AcmpApi api)
        {
            try
            {
                var value = api.ReadReg(LogicalAddress, PhysicalAddress, RegAddress);
                Console.WriteLine(RESULT_SUCCESS);
                // The X8 format gives eight uppercase hex digits. For example, 255 prints as
                // 000000FF.
                Console.WriteLine(string.Format("{0:X8}", value));
            }
            catch
            {
                Console.WriteLine(RESULT_FAIL);
                throw;
            }
        }
    }
}
