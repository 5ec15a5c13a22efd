/*
 * Gives a long label and a short label for the three session directions, for example "Downstream
 * sessions" and "DS". Both methods return an empty string for any other value instead of throwing,
 * so callers may receive a blank label.
 */
namespace Privito.Abstractions
{
    public static class SessionDirectionExtensions
    {
        #region Public functions

        public static string GetDisplayingName(this SessionDirection direction)
        {
            switch (direction)
            {
                case SessionDirection.Downstream:
                    return "Downstream sessions";
                case SessionDirection.Upstream:
                    return "Upstream sessions";
                case SessionDirection.SelfSession:
                    return "Self sessions";
                default:
                    // An unknown direction yields an empty label rather than an exception.
                    return string.Empty;
            }
        }

        public static string GetShortDisplayingName(this SessionDirection direction)
        {
            switch (direction)
            {
                case SessionDirection.Downstream:
                    return "DS";
                case SessionDirection.Upstream:
                    return "US";
                case SessionDirection.SelfSession:
                    return "Self";
                default:
                    // The short form falls back the same way, so both labels stay blank together
                    // for an unknown direction.
                    return string.Empty;
            }
        }

        #endregion Public functions
    }
}
