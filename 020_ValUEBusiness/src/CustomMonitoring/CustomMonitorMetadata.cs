/*
 * Wraps the list of group boxes that describes a custom monitor layout.
 */
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorMetadata
    {
        public List<GroupBoxControl> Groups { get; private set; }

        public CustomMonitorMetadata(List<GroupBoxControl> groups)
        {
            Groups = groups;
        }
    }
}
