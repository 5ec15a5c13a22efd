/*
 * Base class for leaves that carry EDID data. It allows a variable size with a default of 256
 * bytes, and splits Data into four 128-byte blocks for Edid.
 */
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public abstract class EdidBase : Leaf
    {
        const int BlockSize = 128;

        public EdidBase(LeafInfo leafInfo)
            : base(leafInfo)
        {
        }

        public Edid Edid
        {
            get
            {
                // Each block starts zero-filled and then receives whatever Data holds at its
                // offset. A 256-byte Data therefore leaves blocks 2 and 3 all zero, and any bytes
                // past 512 are ignored.
                var edidBlock0 = new byte[BlockSize];
                var firstBlock = Data.Take(BlockSize).ToArray();
                System.Array.Copy(firstBlock, edidBlock0, firstBlock.Length);

                var edidBlock1 = new byte[BlockSize];
                var secondBlock = Data.Skip(BlockSize).Take(BlockSize).ToArray();
                System.Array.Copy(secondBlock, edidBlock1, secondBlock.Length);

                var edidBlock2 = new byte[BlockSize];
                var thirdBlock = Data.Skip(256).Take(BlockSize).ToArray();
                System.Array.Copy(thirdBlock, edidBlock2, thirdBlock.Length);

                var edidBlock3 = new byte[BlockSize];
                var forthBlock = Data.Skip(384).Take(BlockSize).ToArray();
                System.Array.Copy(forthBlock, edidBlock3, forthBlock.Length);

                return new Edid(edidBlock0, edidBlock1, edidBlock2, edidBlock3);
            }
        }

        public override string ValidationError
        {
            get
            {
                // Empty Data counts as valid and skips the base checks; Edid then builds from four
                // all-zero blocks.
                if (Data.Length == 0)
                {
                    return null;
                }

                return base.ValidationError;
            }
        }

        protected override bool IsDynamicSize => true;

        protected override ushort DefaultSize => 256;
    }
}
