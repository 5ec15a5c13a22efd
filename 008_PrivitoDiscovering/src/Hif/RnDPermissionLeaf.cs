/*
 * Sends the five-byte Password as Data; each Password call returns a new array, so edits to one
 * copy stay local.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RnDPermissionLeaf : Leaf
    {
        public static byte[] Password
        {
            get { return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 }; }
        }

        public RnDPermissionLeaf()
            : base((LeafAddress)LeafAddresses.RnDPermission)
        {
            Data = Password;
        }
    }
}
