/*
 * Names the three extraction modes and turns a byte code into one by casting, after rejecting
 * codes above HdmiOut.
 */
using System;

namespace Privito.Abstractions
{
    public enum AieExtractionMode
    {
        None,
        HdmiIn,
        HdmiOut,
    }

    public static class AieExtractionModeExtensions
    {
        /// <summary>
        /// Codes 0 to 2 in member order; any other code throws.
        /// </summary>
        public static AieExtractionMode Deserealize(byte value)
        {
            // Bytes are unsigned, so only the upper bound is checked, and any code of 3 or more
            // throws.
            if (value > (byte)AieExtractionMode.HdmiOut)
                throw new InvalidOperationException($"{nameof(AieExtractionMode)} value 0x{value:X2} is not supported");
            return (AieExtractionMode)value;
        }
    }
}
