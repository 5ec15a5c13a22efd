using Privito.Abstractions;

namespace Privito.Definitions
{
    /// <summary>
    /// Bank types of the VS6320 four-bank flash layout, as Gen3MultipleImage gives them: the
    /// ApplicationFw banks load as firmware images (core) and the Upt banks as overlay images
    /// (user configuration).
    /// </summary>
    public static class Flash_t
    {
        public const BankType Factory_Core = BankType.Firmware;
        public const BankType User_Color = BankType.OverlayBank;
    }
}
