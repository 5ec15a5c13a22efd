/*
 * Display names for PortSide. GetDisplayName returns the enum name for any value.
 * GetShortDisplayName covers only None, In and Out and throws InvalidOperationException for
 * anything else.
 */
using System;

namespace Privito.Abstractions
{
    public static class PortSideExtension
    {
        public static string GetDisplayName(this PortSide side)
        {
            // For an unnamed value, ToString returns the number, so this method never throws.
            return side.ToString();
        }

        public static string GetShortDisplayName(this PortSide side)
        {
            switch (side)
            {
                case PortSide.None:
                    return "None";
                case PortSide.In:
                    return "In";
                case PortSide.Out:
                    return "Out";
                default:
                    throw new InvalidOperationException($"Unknown {nameof(PortSide)} enum member: {side}.");
            }
        }
    }
}
