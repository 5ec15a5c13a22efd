/*
 * Defines the two VPG patterns and maps each to a byte code (Vertical 0, Horizontal 1) and a
 * display name, both ways for bytes; any other value throws InvalidOperationException.
 */
using System;

namespace Privito.Abstractions
{
    public enum VpgPattern
    {
        Vertical,
        Horizontal,
    }

    public static class VpgPatternExtension
    {
        /// <summary>
        /// ToByte and FromByte are inverses, so a pattern survives a round trip through its byte
        /// code.
        /// </summary>
        public static byte ToByte(this VpgPattern val)
        {
            return val switch
            {
                VpgPattern.Vertical => (byte)0,
                VpgPattern.Horizontal => (byte)1,
                _ => throw new InvalidOperationException(
                    $"{nameof(VpgPattern)} with {val} is not supported"),
            };
        }

        /// <summary>
        /// FromByte(1) returns Horizontal, while FromByte(2) throws instead of casting to an
        /// undefined enum value.
        /// </summary>
        public static VpgPattern FromByte(byte val)
        {
            return val switch
            {
                0 => VpgPattern.Vertical,
                1 => VpgPattern.Horizontal,
                _ => throw new InvalidOperationException(
                    $"{nameof(VpgPattern)} with {val} is not supported"),
            };
        }

        public static string GetDisplayName(this VpgPattern val)
        {
            return val switch
            {
                VpgPattern.Vertical => "Vertical",
                VpgPattern.Horizontal => "Horizontal",
                _ => throw new InvalidOperationException(
                    $"{nameof(VpgPattern)} with {val} is not supported"),
            };
        }
    }
}
