// TEMPORARY skeletons to enumerate member usage; each is replaced by its real file.
namespace ValUE.Business
{
    public partial class RclkManager { }
    public partial class PwmBase { }
    public partial class APhyRemoteManager { }
    public partial class APackua { }
    public partial class AieConfigDiscoverer { }
    public partial class ChangesTracker { }
    public partial class SelectedObjectChangedEvent { }
    public partial class APhySyncFsmInput { }
    public partial class APhySyncFsmMove { }
    public partial class Va7044StrapPinsConfig : Va70xxStrapPinsConfig { public Va7044StrapPinsConfig(Chip c) : base(c) { } public override bool Load() => false; public override bool LoadOverrides() => false; }
    public partial class Va7031StrapPinsConfig : Va70xxStrapPinsConfig { public Va7031StrapPinsConfig(Chip c) : base(c) { } public override bool Load() => false; public override bool LoadOverrides() => false; }
}

namespace ValUE.Business.LinkMonitoring { public partial class AutomotiveLinkMonitorTarget { } }
namespace ValUE.Business.Leaves { public partial class UptFamilies { } }
namespace ValUE.Business.Topology { public partial interface IGraphConnector { } public partial class TopologyConnector { } public partial class TopologyConnector<T> : TopologyConnector { } public partial class TopologyChipNode { } }
namespace ValUE.Business.Programming
{
    public partial class ProgrammingContext { }
    public partial class Gen3ProgrammingContext : ProgrammingContext { }
    public partial class AyalonProgrammingContext : ProgrammingContext { }
    public partial class ProgrammingOperationBuilder { }
    public partial class ImageDetailsFormatter { }
}
namespace ValUE.Business.CustomMonitoring
{
    public partial class CustomMonitor { }
    public partial class CustomMonitorConfig { }
    public partial class CustomMonitorConfigManager { }
    public partial class CustomMonitorSeries { }
    public partial class CustomMonitorThresholdEventInfo { }
}
namespace ValUE.Business.Regs { public partial class RegDatabase { } public partial class RegInfoXml { } }
namespace ValUE.Business.Monitoring { public partial class DataMonitorSampleList { } public partial class DataMonitorSampleLinkedList { } }
