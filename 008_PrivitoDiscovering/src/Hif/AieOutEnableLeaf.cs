/*
 * Output-side counterpart of the one-byte Aie mode leaf. The mode constructor serializes an
 * AieMode into Data, and Mode decodes Data[0] back after CheckIsValid.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieOutEnableLeaf : Leaf
    {
        public AieOutEnableLeaf()
            : base(LeafAddresses.AieOutEnable, 1)
        { }

        public AieOutEnableLeaf(AieMode mode)
            : base(LeafAddresses.AieOutEnable, 1)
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
