namespace ValUE.Business
{
    using System;
    using Privito.Communication.APhy;

    /// <summary>
    /// Provides extension method related to <see cref="GPIODirection"/>.
    /// </summary>
    public static class GpioDirectionExtension
    {
        /// <summary>
        /// Converts the given value to <see cref="GPIODirection"/>.
        /// </summary>
        /// <param name="mode">Direction</param>
        /// <returns>Direction</returns>
        public static GpioDirectionIdEnum FromString(string mode)
        {
            // Matching ignores case, so "Input" and "INPUT" both work, but surrounding spaces are
            // not trimmed. A null mode throws NullReferenceException before the switch is reached.
            switch (mode.ToLower())
            {
                case "input":
                    return GpioDirectionIdEnum.input;
                case "output":
                    return GpioDirectionIdEnum.output;
                default:
                    throw new InvalidOperationException("GpioMode " + mode + " is not supported");
            }
        }
    }
}
