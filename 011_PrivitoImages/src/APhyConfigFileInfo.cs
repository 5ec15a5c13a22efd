/*
 * Describes one entry of the common header: where a file sits in the image, its size and target,
 * and that size rounded up to four bytes.
 */
using Privito.Abstractions;

namespace Privito.Images
{
    public class APhyConfigFileInfo
    {
        public uint Offset { get; set; }
        public uint Size { get; set; }
        public byte TargetOldI2cAddress { get; set; } // 0 for A7044; 40 for A7031
        public byte TargetNewI2cAddress { get; set; }

        public APhyConfigTargetId TargetId { get; set; }

        public uint SizeAligned
        {
            get
            {
                // E.g. Size 13 gives 13 + 4 - 1 = 16.
                if (Size % 4 != 0)
                {
                    return Size + 4 - (Size % 4);
                }
                else
                {
                    return Size;
                }
            }
        }
    }
}
