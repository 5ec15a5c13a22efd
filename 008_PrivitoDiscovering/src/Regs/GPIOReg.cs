/*
 * Decodes Gen1 GPIO status bits; every field sits one bit higher on the Right side than on the
 * Left, so the side picks both the address and the bit layout.
 */
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [RegDefinition(0x80000090, ChipFamily.Gen1, ChipSide.Left)]
    [RegDefinition(0x80000074, ChipFamily.Gen1, ChipSide.Right)]
    public class GPIOReg : Reg
    {
        /// <summary>
        /// Inverted: the firmware counts as running when the bit is 0.
        /// </summary>
        [RegFieldDefinition(19, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(20, 1, ChipFamily.Gen1, ChipSide.Right)]
        public bool IsFwRunning => FieldValue("IsFwRunning") == 0;

        /// <summary>
        /// Link and video status map a set bit to Linked and Synced.
        /// </summary>
        [RegFieldDefinition(20, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(21, 1, ChipFamily.Gen1, ChipSide.Right)]
        public LinkStatus LinkStatus => FieldValue("LinkStatus") > 0 ? LinkStatus.Linked : LinkStatus.NotLinked;

        [RegFieldDefinition(21, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(22, 1, ChipFamily.Gen1, ChipSide.Right)]
        public VideoStatus VideoStatus => FieldValue("VideoStatus") > 0 ? VideoStatus.Synced : VideoStatus.NotSynced;

        /// <summary>
        /// These two flags are true only when their bit equals 1, unlike the firmware flag.
        /// </summary>
        [RegFieldDefinition(27, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(28, 1, ChipFamily.Gen1, ChipSide.Right)]
        public bool IsInterrupted => FieldValue("IsInterrupted") == 1;

        [RegFieldDefinition(29, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(30, 1, ChipFamily.Gen1, ChipSide.Right)]
        public bool IsExternalRxDetected => FieldValue("IsExternalRxDetected") == 1;
    }
}
