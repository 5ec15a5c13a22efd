/*
 * Lists three modes and gives each a string for display.
 */
namespace Privito.Abstractions
{
    public enum AutoLPPFMode
    {
        Standard,
        Automatic,
        ExtendedGatingMode,
    }

    public static class AutoLPPFModeExtensions
    {
        public static string GetDisplayValue(this AutoLPPFMode mode)
        {
            switch (mode)
            {
                case AutoLPPFMode.ExtendedGatingMode:
                    return "Extended Gating Mode";
                // Other modes display as their member names, for example "Automatic".
                default:
                    return mode.ToString();
            }
        }
    }
}
