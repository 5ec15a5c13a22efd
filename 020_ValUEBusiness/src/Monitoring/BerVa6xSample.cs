/*
 * Adds raw BIST counts to a BER sample. One constructor stores bits per packet, packet count and
 * bit-error count and passes a null value to the base, so Value starts as NaN; the other takes a
 * ready value as the base does.
 */
using System;

namespace ValUE.Business.Monitoring
{
    public class BerVa6xSample : BerSample
    {
        public ulong? BistRXPacketsCount { get; }
        public uint? NumberOfBitsInPacket { get; }
        public ulong? BistRxBitErrorCount { get; }
        public BerVa6xSample(SampleCalculator calculator, DateTime timestamp, uint? numberOfBitsInPacket, ulong? bistRxPacketsCount, ulong? bistRxBitErrorCount) : base(calculator, timestamp, null)
        {
             BistRXPacketsCount = bistRxPacketsCount;
             BistRxBitErrorCount = bistRxBitErrorCount;
             NumberOfBitsInPacket = numberOfBitsInPacket;
        }

        public BerVa6xSample(SampleCalculator calculator, DateTime timestamp, int? value) : base(calculator, timestamp, value)
        {
        }

        /// <summary>
        /// Binds the calculator call to the overload that best matches BerVa6xSample.
        /// </summary>
        protected override void Calculate(SampleCalculator calculator)
        {
            calculator.Calculate(this);
        }
    }
}
