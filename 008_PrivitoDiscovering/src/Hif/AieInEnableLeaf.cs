/*
 * Wraps a one-byte Aie mode leaf. The mode constructor serializes an AieMode into Data for
 * sending, and Mode decodes Data[0] back into an AieMode only after CheckIsValid passes.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieInEnableLeaf : Leaf
    {
        public AieInEnableLeaf()
            : base(LeafAddresses.AieInEnable, 1)
        { }

        public AieInEnableLeaf(AieMode mode)
            : base(LeafAddresses.AieInEnable, 1)
        {
            Data = new byte[] { AieModeExtensions.Serialize(mode) };
        }

        public AieMode Mode
        {
            get
            {
                CheckIsValid();

                return AieModeExtensions.Deserialize(Data[0]);
            }
        }
    }
}
