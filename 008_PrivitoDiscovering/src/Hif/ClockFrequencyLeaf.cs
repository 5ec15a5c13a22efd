/*
 * Reads the one-byte clock frequency setting and maps it to ClockFrequency.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class ClockFrequencyLeaf : Leaf
    {
        public ClockFrequencyLeaf()
            : base(LeafAddresses.ClockFrequency, 1)
        {
        }

        public ClockFrequency Frequency
        {
            get
            {
                CheckIsValid();
                return Parse(Data[0]);
            }
        }

        /// <summary>
        /// Static, so a raw byte can be mapped without a leaf. Values 0x00 to 0x03 map to the four
        /// members in order, and any other value throws InvalidOperationException; for example,
        /// 0x07 gives a message ending "value 0x07.".
        /// </summary>
        public static ClockFrequency Parse(byte value)
        {
            switch (value)
            {
                case 0x00:
                    return ClockFrequency.ParallelFreq;
                case 0x01:
                    return ClockFrequency.SerialFreq;
                case 0x02:
                    return ClockFrequency.Pclk1Div4;
                case 0x03:
                    return ClockFrequency.DedicatedClockFreq;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse clock frequency: value 0x{0:X2}.", value));
            }
        }
    }
}
