/*
 * Holds a chip with the target configurations and default handlers gathered for it;
 * GetCustomHandlers collects the converter and reader scripts of the targets in target order, so a
 * target with both contributes two entries and duplicates across targets are kept.
 */
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorAgentSession
    {
        public Chip Chip { get; set; }

        public List<CustomMonitorTargetConfig> Targets { get; }
            = new List<CustomMonitorTargetConfig>();

        public List<CustomMonitorHandlerInfo> DefaultHandlers { get; }
            = new List<CustomMonitorHandlerInfo>();

        public CustomMonitorAgentSession(Chip chip)
        {
            Chip = chip;
        }

        public void AddTargets(IEnumerable<CustomMonitorTargetConfig> targets)
        {
            // AddRange appends, so repeated calls add to the existing targets rather than
            // replacing them.
            Targets.AddRange(targets);
        }

        public void AddDefaultHandlers(IEnumerable<CustomMonitorHandlerInfo> handlers)
        {
            DefaultHandlers.AddRange(handlers);
        }

        public IEnumerable<CustomMonitorHandlerInfo> GetCustomHandlers()
        {
            var result = new List<CustomMonitorHandlerInfo>();
            foreach (var target in Targets)
            {
                if (target.Converter != null)
                    result.Add(target.Converter);

                if (target.Reader != null)
                    result.Add(target.Reader);
            }

            return result;
        }
    }
}
