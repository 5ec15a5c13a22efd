/*
 * Turns the text "enable" or "disable", in any letter case, into either an EnDisStateEnum value or
 * a bool. Both methods match the same two words and throw InvalidOperationException for any other
 * text.
 */
namespace ValUE.Business
{
    using System;
    using Privito.Abstractions;
    using Privito.Common;
    using Privito.Communication.APhy;
    using ValUE.Business;

    /// <summary>
    /// Provides extension method related to <see cref="EnDisStateEnum"/>.
    /// </summary>
    public static class EnDisStateEnumExtensions
    {
        public static EnDisStateEnum ToState(string value)
        {
            // A null value throws NullReferenceException here, before any case is tried.
            switch (value.ToLower())
            {
                case "enable":
                    return EnDisStateEnum.Enable;
                case "disable":
                    return EnDisStateEnum.Disable;

                default:
                    throw new InvalidOperationException("EnDisStateEnum " + value + " is not supported");
            }
        }

        /// <summary>
        /// For example, "Disable" lowers to "disable" and returns false.
        /// </summary>
        public static bool ToBool(string value)
        {
            switch (value.ToLower())
            {
                case "enable":
                    return true;
                case "disable":
                    return false;

                default:
                    throw new InvalidOperationException("EnDisStateEnum " + value + " is not supported");
            }
        }
    }
}
