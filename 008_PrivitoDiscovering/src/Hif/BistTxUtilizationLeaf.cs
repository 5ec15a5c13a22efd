/*
 * Reads or builds the one-byte BIST transmit utilization leaf. The built form gets a leading
 * instance byte when one is given.
 */
using System;
using Privito.Leaves;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Discovering.Hif
{
    public class BistTxUtilizationLeaf : Leaf
    {
        public BistTxUtilizationLeaf() : base(LeafAddresses.BistTxUtilization, 1) { }

        public BistTxUtilizationLeaf(byte utilization, Nullable<byte> instance) :
            base(LeafAddresses.BistTxUtilization, 1)
        {
            var data = new List<byte>();
            if (instance != null)
                data.Add((byte)instance);
            data.Add(utilization);
            Data = data.ToArray();
        }

        /// <summary>
        /// Returns the first data byte as stored, with no scaling applied.
        /// </summary>
        public byte Utilization
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }
    }
}
