/*
 * Turns a LeafPermission into read and write checks: RW grants both, RO grants only reading, WO
 * grants only writing, and any other value grants neither.
 */
using Privito.Abstractions;

namespace Privito.Leaves
{
    public static class LeafPermissionExtensions
    {
        public static bool CanRead(this LeafPermission permission)
        {
            return permission == LeafPermission.RO || permission == LeafPermission.RW;
        }

        public static bool CanWrite(this LeafPermission permission)
        {
            return permission == LeafPermission.WO || permission == LeafPermission.RW;
        }
    }
}
