using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UartLogSeverityLeaf : Leaf
    {
        /// <summary>
        /// Init an empty instance
        /// </summary>
        public UartLogSeverityLeaf() : base(LeafAddresses.UartLogSeverity, 1)
        {
        }

        /// <summary>
        /// Init instance and set data
        /// </summary>
        public UartLogSeverityLeaf(RifLoggerSeverity severity) : base(LeafAddresses.UartLogSeverity, 1)
        {
            Init(severity);
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException if the severity value is outside 0 to 255.
        /// </summary>
        public void Init(RifLoggerSeverity severity)
        {
            Data = new byte[]
            {
                Convert.ToByte(severity),
            };
        }

        /// <summary>
        /// 0 – Error Logging
        /// 1 – Warning and Error Logging
        /// 2 – Notice, Warning and Error Logging
        /// </summary>
        public RifLoggerSeverity Severity
        {
            get
            {
                CheckIsValid();
                // The byte is cast without a range check, so an undefined byte gives an enum value
                // that has no name.
                return (RifLoggerSeverity)Data[0];
            }
        }
    }
}
