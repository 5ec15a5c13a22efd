/*
 * Three settable payload types pair a scope or series with a property name; every property stays
 * null until it is assigned.
 */
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels
{
    public class CaptureScopePropertyChanged
    {
        public CustomMonitorScopeConfig Scope { get; set; }
        public string Property { get; set; }
    }

    public class CaptureScopeClearData
    {
        public CustomMonitorScopeConfig Scope { get; set; }
    }

    public class MonitoringItemPropertyChangedEvent
    {
        public CustomMonitorSeries Entity { get; set; }
        public string Property { get; set; }
    }
}
