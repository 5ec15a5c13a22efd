/*
 * Message carrying only the Chip whose safety state-machine state changed.
 */
namespace ValUE.Business
{
    public class FusaFsmStateChanged
    {
        public Chip Chip { get; private set; }
        
        public FusaFsmStateChanged(Chip chip)
        {
            Chip = chip;            
        }
    }
}
