/*
 * Maps the one known insertion source to and from its byte code; both directions throw
 * InvalidOperationException for any value outside that mapping.
 */
using System;

namespace Privito.Abstractions
{
    public enum AieInsertionSource
    {
        I2SIn,
    }

    public static class AieInsertionSourceExtensions
    {
        /// <summary>
        /// Code 0 is the I2S input; any other code throws.
        /// </summary>
        public static AieInsertionSource Deserialize(byte value)
        {
            switch (value)
            {
                case 0:
                    return AieInsertionSource.I2SIn;
                default:
                    // Unknown codes throw instead of being cast, so every value returned is a
                    // declared member.
                    throw new InvalidOperationException($"{nameof(AieInsertionSource)} value 0x{value:X2} is not supported");
            }
        }

        public static byte Serialize(AieInsertionSource source)
        {
            switch (source)
            {
                case AieInsertionSource.I2SIn:
                    return 0;
                default:
                    // Reached only for values cast into the enum from outside its declared
                    // members.
                    throw new InvalidOperationException($"{nameof(AieInsertionSource)} {source} is not supported");
            }
        }
    }
}
