namespace Privito.Regs
{
    /// <summary>
    /// Access right of a register; INI files give it by name or by its short form (RW, RO, WO),
    /// in any case.
    /// </summary>
    public enum RegAccess
    {
        ReadWrite,
        ReadOnly,
        WriteOnly,
        RW = ReadWrite,
        RO = ReadOnly,
        WO = WriteOnly,
    }

    public enum RegIniToken
    {
        RegisterPrologue,
        RegisterDescComment,
        RegisterLine,
        FieldLine,
        FieldSpec,
        FieldDescComment,
        DirectSectionHeader,
        BankDesc,
        AutodetectReg,
        SpacesSectionHeader,
        SpaceRange,
    }
}
