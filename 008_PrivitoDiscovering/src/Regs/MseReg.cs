/*
 * Typed views over receive and transmit error-measurement registers. Each class binds the base Reg
 * to one RegDefs constant and decodes bit fields from the 32-bit Value with a mask and a shift.
 * The C and D variants of a layout decode identical bits and differ only in the register they
 * bind. The properties only read, so Value must already be filled, for example by
 * RegApi.ReadReg<TReg>.
 */
using Privito.Regs.Protocol.Avc;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    public class MaeMaxErrorCReg : Reg
    {
        public MaeMaxErrorCReg() : base(RegDefs.REG_AYALON_RX_MAE_MAXERROR_C)
        {
        }

        public int Mae
        {
            get
            {
                return (int)Value & 0xFFFF;
            }
        }

        public int MaxError
        {
            get
            {
                // Mask 0x7FE0000 covers bits 17 to 26, so after the shift the result is 0 to 1023.
                // Mae takes bits 0 to 15, and bit 16 is read by neither property. Example: Value
                // 0x00A40123 gives Mae 0x123 = 291 and MaxError 82.
                return ((int)Value & 0x7FE0000) >> 17;
            }
        }
    }

    public class MaeMaxErrorDReg : Reg
    {
        public MaeMaxErrorDReg() : base(RegDefs.REG_AYALON_RX_MAE_MAXERROR_D)
        {
        }

        public int Mae
        {
            get
            {
                return (int)Value & 0xFFFF;
            }
        }

        public int MaxError
        {
            get
            {
                return ((int)Value & 0x7FE0000) >> 17;
            }
        }
    }

    public class MseMaxErrorAReg : Reg
    {
        public MseMaxErrorAReg() : base(RegDefs.REG_DAN_TX_MSE_MAXERROR_A)
        {
        }

        public int Mse
        {
            get
            {
                // Takes bits 0 to 18, so the range is 0 to 524287; bit 19 belongs to neither
                // property.
                return (int)Value & 0x7FFFF;
            }
        }

        public int MaxError
        {
            get
            {
                // Takes bits 20 to 26, range 0 to 127. Masking after the shift also discards any
                // sign bits that the int shift would carry down. Example: 0x03500010 gives Mse 16
                // and MaxError 0x35 = 53.
                return ((int)Value >> 20) & 0x7F;
            }
        }
    }

    public class MseMaxErrorBReg : Reg
    {
        public MseMaxErrorBReg() : base(RegDefs.REG_DAN_TX_MSE_MAXERROR_B)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x7FFFF;
            }
        }

        public int MaxError
        {
            get
            {
                return ((int)Value >> 20) & 0x7F;
            }
        }
    }

    public class MseMaxErrorCReg : Reg
    {
        public MseMaxErrorCReg() : base(RegDefs.REG_DAN_TX_MSE_MAXERROR_C)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x7FFFF;
            }
        }

        public int MaxError
        {
            get
            {
                return ((int)Value >> 20) & 0x7F;
            }
        }
    }

    public class MseMaxErrorDReg : Reg
    {
        public MseMaxErrorDReg() : base(RegDefs.REG_DAN_TX_MSE_MAXERROR_D)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x7FFFF;
            }
        }

        public int MaxError
        {
            get
            {
                return ((int)Value >> 20) & 0x7F;
            }
        }
    }

    public class MseAReg : Reg
    {
        public MseAReg() : base(RegDefs.REG_DAN_RX_MSE_A)
        {
        }

        public int Mse
        {
            get
            {
                // The receive MSE is only 17 bits wide (bits 0 to 16, range 0 to 131071), narrower
                // than the 19-bit transmit field above.
                return (int)Value & 0x1FFFF;
            }
        }
    }

    public class MseBReg : Reg
    {
        public MseBReg() : base(RegDefs.REG_DAN_RX_MSE_B)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x1FFFF;
            }
        }
    }

    public class MseCReg : Reg
    {
        public MseCReg() : base(RegDefs.REG_DAN_RX_MSE_C)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x1FFFF;
            }
        }
    }

    public class MseDReg : Reg
    {
        public MseDReg() : base(RegDefs.REG_DAN_RX_MSE_D)
        {
        }

        public int Mse
        {
            get
            {
                return (int)Value & 0x1FFFF;
            }
        }
    }
}
