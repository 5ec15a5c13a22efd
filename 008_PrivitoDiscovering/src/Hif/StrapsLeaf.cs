/*
 * Decodes strap flags from a four-byte record. Bits 1, 2, 5, 6 and 7 of Data[3] give the I2C,
 * external-flash-master, external-boot, BISR and HDBT-master values, and bit 0 of Data[2] tells
 * whether external flash is present.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class StrapsLeaf : Leaf
    {
        /// <summary>
        /// Passes no size, so the base class decides it. The other constructor accepts any address
        /// with a fixed size of 4.
        /// </summary>
        public StrapsLeaf()
            : base(LeafAddresses.Straps)
        { }

        public StrapsLeaf(LeafAddress address)
            : base(address, 4)
        { }

        public Byte SlaveI2cAddress
        {
            get
            {
                CheckIsValid();

                // Masks bit 1 in place without shifting, so the result is either 0 or 2, never 1.
                return Convert.ToByte(Data[3] & 0x02);
            }
        }

        public Boolean IsExternalFlashMaster
        {
            get
            {
                CheckIsValid();

                return (Data[3] & (1 << 2)) == (1 << 2);
            }
        }

        public Boolean ExternalBoot
        {
            get
            {
                CheckIsValid();

                return (Data[3] & (1 << 5)) == (1 << 5);
            }
        }

        public Boolean BISR
        {
            get
            {
                CheckIsValid();

                return (Data[3] & (1 << 6)) == (1 << 6);
            }
        }

        public Boolean HdbtMaster
        {
            get
            {
                CheckIsValid();

                return (Data[3] & (1 << 7)) == (1 << 7);
            }
        }

        public Boolean IsExternalFlashPresent
        {
            get
            {
                CheckIsValid();

                return (Data[2] & 1) == 1;
            }
        }
    }
}
