/*
 * Fixed TGroup id values, as two single constants and two arrays of two ids each.
 */
namespace Privito.Discovering
{
    public static class TGroupIds
    {
        public const ushort Vs3kProxyHdmiIn = 0x804A;
        public const ushort Vs3kProxyHdmiOut = 0x8049;

        public static ushort[] Vs3kHdmiIns = new ushort[] { 0x0041, 0x004C };
        public static ushort[] Vs3kHdmiOuts = new ushort[] { 0x0042, 0x004D };
    }
}
