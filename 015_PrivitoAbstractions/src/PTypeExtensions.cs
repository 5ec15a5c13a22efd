/*
 * Maps a PType to a 32-bit word with a single bit set, counting positions from the most
 * significant bit.
 */
namespace Privito.Abstractions
{
    public static class PTypeExtensions
    {
        public static uint GetResetValue(this PType ptype)
        {
            const int uintLength = 32;
            int offset = uintLength - (int)ptype - 1;
            // For example, ptype 0 gives offset 31 and 0x80000000, and ptype 31 gives offset 0 and
            // 1.
            uint target = 1U << offset;

            return target;
        }
    }
}
