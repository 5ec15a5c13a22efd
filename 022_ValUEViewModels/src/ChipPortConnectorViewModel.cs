using ValUE.Business.Graphs2;

namespace ValUE.ViewModels
{
    /// <summary>
    /// Connector of a chip port that is neither CSI nor A-PHY; the base title names the port.
    /// </summary>
    public class ChipPortConnectorViewModel : ConnectorViewModelBase
    {
        public ChipPortConnectorViewModel(GraphConnector connector, GraphNodeViewModelBase node) : base(connector, node)
        {
        }
    }
}
