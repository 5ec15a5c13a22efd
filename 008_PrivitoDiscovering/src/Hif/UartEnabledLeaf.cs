/*
 * Reports whether the UART is enabled from one byte. Convert.ToBoolean treats any nonzero value as
 * true and zero as false.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UartEnabledLeaf : Leaf
    {
        public UartEnabledLeaf()
            : base(LeafAddresses.UartEnabled, 1)
        { }

        public Boolean IsEnabled
        {
            get
            {
                CheckIsValid();

                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
