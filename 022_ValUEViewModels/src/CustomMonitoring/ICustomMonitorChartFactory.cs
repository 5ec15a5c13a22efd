/*
 * Creates a chart view model for an owner from a scope configuration, and the second overload also
 * receives a series list.
 */
using System.Collections.Generic;
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public interface ICustomMonitorChartFactory
    {
        CustomMonitorChartViewModelBase Create(CustomMonitorViewModel owner, CustomMonitorScopeConfig config);
        CustomMonitorChartViewModelBase Create(CustomMonitorViewModel owner, CustomMonitorScopeConfig config, List<CustomMonitorSeries> series);
    }
}
