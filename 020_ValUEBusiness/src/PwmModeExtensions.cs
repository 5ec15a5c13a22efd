namespace ValUE.Business
{
    using System;
    using Privito.Abstractions;
    using Privito.Common;
    using ValUE.Business;

    /// <summary>
    /// Provides extension method related to <see cref="PwmMode"/>.
    /// </summary>
    public static class PwmModeExtensions
    {
        /// <summary>
        /// Converts the given <see cref="string"/> to <see cref="PwmMode"/>.
        /// </summary>
        /// <param name="mode">Mode to validate</param>
        /// <returns>Pwm Mode</returns>
        public static PwmMode FromString(string mode)
        {
            // Names must use hyphens, as in "one-shot", while the enum members use underscores;
            // "one_shot" is rejected. Case is ignored, and null throws NullReferenceException.
            switch (mode.ToLower())
            {
                case "one-shot":
                    return PwmMode.One_shot;
                case "free-running":
                    return PwmMode.Free_running;
                case "gated":
                    return PwmMode.Gated;
                default:
                    throw new InvalidOperationException("PwmMode " + mode + " is not supported");
            }
        }
    }
}
