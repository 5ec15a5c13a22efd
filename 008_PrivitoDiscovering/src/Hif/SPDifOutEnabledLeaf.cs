/*
 * Reports whether SPDif output is enabled from one byte. Any nonzero value reads as true, and zero
 * reads as false.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SPDifOutEnabledLeaf : Leaf
    {
        public SPDifOutEnabledLeaf()
            : base(LeafAddresses.SPDifOutEnabled, 1)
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
