namespace ValUE.Business
{
    using System;
    using Privito.Communication.APhy;

    /// <summary>
    /// Provides extension method related to <see cref="GPIOHIZState"/>.
    /// </summary>
    public static class GpioHizStateExtensions
    {
        /// <summary>
        /// Converts the given string to <see cref="GPIOHIZState"/>
        /// </summary>
        /// <param name="val">HizState</param>
        /// <returns>HiZState</returns>
        public static GpioHizStateIdEnum FromString(string val)
        {
            // Case-insensitive: "ON" and "on" give the same result. Whitespace is not trimmed, and
            // a null value throws NullReferenceException.
            switch (val.ToLower())
            {
                case "on":
                    return GpioHizStateIdEnum.on;
                case "off":
                    return GpioHizStateIdEnum.off;
                default:
                    throw new InvalidOperationException("GpioHizStateIdEnum " + val + " is not supported");
            }
        }
    }
}
