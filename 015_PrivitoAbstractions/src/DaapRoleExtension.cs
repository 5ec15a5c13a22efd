/*
 * Shorthand predicates that test a DaapRole against External or Internal.
 */
namespace Privito.Abstractions
{
    public static class DaapRoleExtension
    {
        public static bool IsExternal(this DaapRole role) => role == DaapRole.External;

        public static bool IsInternal(this DaapRole role) => role == DaapRole.Internal;
    }
}
