/*
 * Gives any object an extension that tells whether it is non-null.
 */
namespace ValUE.Common.Extensions.Privito
{
    public static class ObjectExtensions
    {
        public static bool IsNotNull(this object value) => value != null;
    }
}
