/*
 * Pairs a chart view model with a series view model, both set once in the constructor and
 * read-only afterwards.
 */
using ValUE.Business;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class CustomMonitoringSeriesSelected
    {
        public CustomMonitoringSeriesSelected(CustomMonitorChartViewModelBase chart, CustomMonitorSeriesViewModel series)
        {
            Chart = chart;
            Series = series;
        }

        public CustomMonitorChartViewModelBase Chart { get; private set; }

        public CustomMonitorSeriesViewModel Series { get; private set; }
    }
}
