/*
 * Target a link monitor samples. It is initialized with the session and given a configuration, and
 * hooks run before and after each sample. It also lists its packet counters.
 */
using System.Collections.Generic;

namespace ValUE.Business.LinkMonitoring
{
    public interface ILinkMonitorTarget
    {        
        void Init(LinkMonitorSession session);
        void BeforeGetSample();
        LinkMonitorSample GetSample();
        void AfterGetSample();
        IEnumerable<LinkMonitorPacketsCounter> Counters { get; }
        void ApplyConfiguration(LinkMonitorConfiguration config);
    }
}
