/*
 * Declares the concrete I2C indicators, each binding a distinct enabled-leaf type to a display
 * name and inheriting the read logic. The numbered ones keep the base's Colligo support, while the
 * master and slave variants replace it with Ayalon.
 */
using System.Collections.Generic;
using ValUE.Business.Hif;
using Privito.Abstractions;

namespace ValUE.Business.Indications.Indicators
{
    /// <summary>
    /// Each leaf is its own type, so each also gets its own entry in the per-context read cache.
    /// </summary>
    public class I2c0Indicator : I2cIndicator<I2cEnabled_0_Leaf>
    {
        public override string Name => "I2C 0";
    }

    public class I2c1Indicator : I2cIndicator<I2cEnabled_1_Leaf>
    {
        public override string Name => "I2C 1";
    }

    public class I2c2Indicator : I2cIndicator<I2cEnabled_2_Leaf>
    {
        public override string Name => "I2C 2";
    }

    public class I2cM0Indicator : I2cIndicator<I2cEnabled_M_0_Leaf>
    {
        /// <summary>
        /// Derived constructors run after the I2cIndicator constructor, so this overwrites its
        /// Colligo list and Supports then matches only Ayalon.
        /// </summary>
        public I2cM0Indicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "I2C Master 0";
    }

    public class I2cS0Indicator : I2cIndicator<I2cEnabled_S_0_Leaf>
    {
        public I2cS0Indicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "I2C Slave 0";
    }

    public class I2cM1Indicator : I2cIndicator<I2cEnabled_M_1_Leaf>
    {
        public I2cM1Indicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "I2C Master 1";
    }

    public class I2cS1Indicator : I2cIndicator<I2cEnabled_S_1_Leaf>
    {
        public I2cS1Indicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "I2C Slave 1";
    }
}
