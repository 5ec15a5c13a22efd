/*
 * Holds a logical and a physical byte address as one pair.
 */
namespace Privito.Communication
{
    public struct AcmpAddressPair
    {
        public byte Logical;
        public byte Physical;
    }
}
