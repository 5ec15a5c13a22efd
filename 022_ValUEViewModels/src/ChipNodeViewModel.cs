using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// Tree node of a chip; its name follows the chip, so a ChipChangedEvent refreshes it.
    /// </summary>
    public class ChipNodeViewModel : TreeNodeViewModel
    {
        public ChipNodeViewModel(Chip chip) : base(chip, chip.FullName)
        {
            Chip = chip;
        }

        public Chip Chip { get; }

        public override string Name => Chip.FullName;

        public override bool IsChip => true;

        /// <summary>
        /// The family's picture under Images/, e.g. "Images/Va7044.png"; null for no chip.
        /// </summary>
        public static string GetImageUrl(Chip chip)
        {
            return chip == null ? null : GuiFramework.ResolveImage($"{chip.Family}.png");
        }
    }
}
