namespace Privito.Regs
{
    /// <summary>
    /// Register lookup; both methods return null when the register is not found.
    /// </summary>
    public interface IRegDatabase
    {
        RegDefinition FindReg(RegUri uri);
        RegDefinition FindReg(RegUri uri, bool ignoreCase);
    }
}
