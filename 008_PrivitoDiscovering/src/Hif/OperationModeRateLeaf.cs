/*
 * Maps the first byte of the operation mode rate leaf to a compression-related OperationMode
 * value.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class OperationModeRateLeaf : Leaf
    {
        public OperationModeRateLeaf()
            : base(LeafAddresses.OperationModeRate, 1)
        {
        }

        public OperationMode OperationMode
        {
            get
            {
                CheckIsValid();
                // Each byte from 1 to 6 names one compression setting; for example, 4 gives
                // CompressionX3.
                switch (Data[0])
                {
                    case 1:
                        return OperationMode.LowCompression;
                    case 2:
                        return OperationMode.CompressionX2;
                    case 3:
                        return OperationMode.HighCompression;
                    case 4:
                        return OperationMode.CompressionX3;
                    case 5:
                        return OperationMode.CompressionX10;
                    case 6:
                        return OperationMode.LowCompressionAudio;
                }
                // Byte 0 and bytes 7 and above are not mapped and give NotAvailable instead of
                // throwing.
                return OperationMode.NotAvailable;
            }
        }
    }
}
