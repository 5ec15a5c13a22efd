/*
 * Helpers for testing an HdiDirection value and for flipping it between In and Out.
 */
namespace Privito.Abstractions
{
    public static class HdiDirectionExtension
    {
        public static HdiDirection GetOpositeDirection(this HdiDirection direction)
        {
            // Only In maps to Out. Out, and any other value, maps to In.
            return direction != HdiDirection.In ? HdiDirection.In : HdiDirection.Out;
        }
        public static bool IsIn(this HdiDirection direction) => direction == HdiDirection.In;
        public static bool IsOut(this HdiDirection direction) => direction == HdiDirection.Out;
    }
}
