/*
 * Reads one-byte I2C enable flags, where any nonzero first byte means enabled. The base class
 * takes the leaf address, and each subclass only fixes that address to one I2C enable entry in
 * LeafAddresses, so callers can request a specific flag by type alone.
 */
using System;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class I2cEnabledLeaf : Leaf
    {
        public I2cEnabledLeaf(LeafAddress address)
            : base(address, 1)
        {
        }

        public bool Enabled
        {
            get
            {
                CheckIsValid();

                return Convert.ToBoolean(Data[0]);
            }
        }
    }

    /// <summary>
    /// The subclasses differ only in the address they pass to the base; none of them adds decoding.
    /// </summary>
    public class I2cEnabled_0_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_0_Leaf()
            : base(LeafAddresses.I2C_Enable_0)
        {
        }
    }

    public class I2cEnabled_1_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_1_Leaf()
            : base(LeafAddresses.I2C_Enable_1)
        {
        }
    }

    public class I2cEnabled_2_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_2_Leaf()
            : base(LeafAddresses.I2C_Enable_2)
        {
        }
    }
    public class I2cEnabled_M_0_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_M_0_Leaf()
            : base(LeafAddresses.I2C_M_0_Enabled)
        {
        }
    }
    public class I2cEnabled_S_0_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_S_0_Leaf()
            : base(LeafAddresses.I2C_S_0_Enabled)
        {
        }
    }
    public class I2cEnabled_M_1_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_M_1_Leaf()
            : base(LeafAddresses.I2C_M_1_Enabled)
        {
        }
    }
    public class I2cEnabled_S_1_Leaf : I2cEnabledLeaf
    {
        public I2cEnabled_S_1_Leaf()
            : base(LeafAddresses.I2C_S_1_Enabled)
        {
        }
    }
}
