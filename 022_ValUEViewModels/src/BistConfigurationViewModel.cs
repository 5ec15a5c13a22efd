/*
 * Stores an APhy port passed at construction and exposes nothing else.
 */
using ValUE.Business;

namespace ValUE.ViewModels
{
    public class BistConfigurationViewModel : ViewModelBaseExtended
    {
        private ChipPort _aPhyPort;

        public BistConfigurationViewModel(ChipPort aPhyPort)
        {
            _aPhyPort = aPhyPort;
        }
    }
}
