/*
 * Message carrying only the Chip whose safety channels changed, with no further detail.
 */
namespace ValUE.Business
{
    public class FusaChannelsChanged
    {
        public Chip Chip { get; private set; }
        
        public FusaChannelsChanged(Chip chip)
        {
            Chip = chip;            
        }
    }
}
