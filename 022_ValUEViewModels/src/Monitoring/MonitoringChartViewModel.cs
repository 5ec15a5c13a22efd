/*
 * Gives a chart view model the Chip it reports on, set once at construction.
 */
using ValUE.Business;

namespace ValUE.ViewModels.Monitoring
{
    public class MonitoringChartViewModel : ViewModelBaseExtended
    {
        public Chip Chip { get; }

        public MonitoringChartViewModel(Chip chip)
        {
            Chip = chip;
        }
    }
}
