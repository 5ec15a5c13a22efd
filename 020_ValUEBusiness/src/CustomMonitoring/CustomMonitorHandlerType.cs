/*
 * Points at which a custom monitor handler runs, plus the converter and reader handler kinds.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum CustomMonitorHandlerType
    {
        Monitoring_Start,
        Monitoring_End,
        Monitoring_SamplingStart,
        Monitoring_SamplingEnd,
        Converter,
        Reader
    }
}
