/*
 * Labels a session type with its enum member name converted to upper case, using the current
 * culture's casing rules.
 */
namespace Privito.Abstractions
{
    public static class SessionTypeExtensions
    {
        public static string GetDisplayingName(this SessionType type)
        {
            return type.ToString().ToUpper();
        }
    }
}
