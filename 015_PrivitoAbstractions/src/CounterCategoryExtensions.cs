/*
 * Gives short display labels to the four CSI counter categories, marking the error variants with
 * "Err". Every other category shows its enum name unchanged.
 */
namespace Privito.Abstractions
{
    public static class CounterCategoryExtensions
    {
        public static string GetDisplayName(this CounterCategory cat)
        {
            switch (cat)
            {
                case CounterCategory.CSI_ALLCounters:
                    return "ALL";
                case CounterCategory.CSI_ALLErrorCounters:
                    return "ALL Err";
                case CounterCategory.CSI_A2ICounters:
                    return "A2I";
                case CounterCategory.CSI_A2IErrorCounters:
                    return "A2I Err";
                default:
                    return cat.ToString();
            }
        }
    }
}
