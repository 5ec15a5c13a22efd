/*
 * Binds each reset register to its RegDefs definition through the base constructor: five Dan
 * registers used by ResetDan and four Ayalon registers used by ResetAyalon. Each class adds
 * nothing but its definition, so WriteReg<T> calls name the register by type.
 */
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Programming.Dbg
{
    /// <summary>
    /// The Dan arming register, which ResetDan writes first.
    /// </summary>
    public class ResetReg : Reg
    {
        public ResetReg()
            : base(RegDefs.REG_DAN_RESET)
        {
        }
    }

    public class Reset0Reg : Reg
    {
        public Reset0Reg()
            : base(RegDefs.REG_DAN_RESET0)
        {
        }
    }

    public class Reset1Reg : Reg
    {
        public Reset1Reg()
            : base(RegDefs.REG_DAN_RESET1)
        {
        }
    }

    public class Reset2Reg : Reg
    {
        public Reset2Reg()
            : base(RegDefs.REG_DAN_RESET2)
        {
        }
    }

    public class Reset3Reg : Reg
    {
        public Reset3Reg()
            : base(RegDefs.REG_DAN_RESET3)
        {
        }
    }

    /// <summary>
    /// ResetAyalon writes these in the order 3, 2, 0, 1, retrying only the first.
    /// </summary>
    public class AyalonReset0Reg : Reg
    {
        public AyalonReset0Reg()
            : base(RegDefs.REG_AYALON_RESET0)
        {
        }
    }

    public class AyalonReset1Reg : Reg
    {
        public AyalonReset1Reg()
            : base(RegDefs.REG_AYALON_RESET1)
        {
        }
    }

    public class AyalonReset2Reg : Reg
    {
        public AyalonReset2Reg()
            : base(RegDefs.REG_AYALON_RESET2)
        {
        }
    }

    public class AyalonReset3Reg : Reg
    {
        public AyalonReset3Reg()
            : base(RegDefs.REG_AYALON_RESET3)
        {
        }
    }
}
