/*
 * Maps handler types to script function names: GetName names every listed handler type, while
 * GetDefaultHandlerName covers only the four monitoring lifecycle events.
 * IsDefaultHandlerSupported tells callers which types can have a default handler.
 */
using System;

namespace ValUE.Business.CustomMonitoring
{
    public static class CustomMonitorEventTypeExtensions
    {
        /// <summary>
        /// Returns false only for Converter and Reader and true for every other type.
        /// </summary>
        public static bool IsDefaultHandlerSupported(this CustomMonitorHandlerType type)
        {
            switch(type)
            {
                case CustomMonitorHandlerType.Converter:
                case CustomMonitorHandlerType.Reader:
                    return false;
                default:
                    return true;
            }
        }

        public static string GetDefaultHandlerName(this CustomMonitorHandlerType type)
        {
            switch(type)
            {
                case CustomMonitorHandlerType.Monitoring_Start:       return "Monitoring_Start";
                case CustomMonitorHandlerType.Monitoring_End:         return "Monitoring_End";
                case CustomMonitorHandlerType.Monitoring_SamplingStart: return "Monitoring_SamplingStart";
                case CustomMonitorHandlerType.Monitoring_SamplingEnd:   return "Monitoring_SamplingEnd";
                // Converter, Reader and any other value throw ArgumentException with the type in
                // the message.
                default: throw new ArgumentException($"Default handler name is not supported for event - '{type}'");
            }
        }

        public static string GetName(this CustomMonitorHandlerType type)
        {
            switch(type)
            {
                // These lowercase names are used for every handler type, including converter and
                // reader, which have no default handler name.
                case CustomMonitorHandlerType.Monitoring_Start:         return "on_monitoring_start";
                case CustomMonitorHandlerType.Monitoring_End:           return "on_monitoring_end";
                case CustomMonitorHandlerType.Monitoring_SamplingStart: return "on_monitoring_sampling_start";
                case CustomMonitorHandlerType.Monitoring_SamplingEnd:   return "on_monitoring_sampling_end";
                case CustomMonitorHandlerType.Converter:                return "converter";
                case CustomMonitorHandlerType.Reader:                   return "reader";
                // Values outside the six listed throw ArgumentException.
                default: throw new ArgumentException($"Not supported monitoring event type - '{type}'");
            }
        }
    }
}
