/*
 * Presents a graph connector whose entity is an APhy port, exposing its enabled flag, gear and
 * cable type as text for the view. When a ChipPortConfigurationLoadedEvent arrives for this same
 * port object, the text properties are raised again on the UI thread.
 */
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Graphs2;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Helpers;

namespace ValUE.ViewModels
{
    public class APhyConnectorViewModel : ConnectorViewModelBase
    {
        public APhyConnectorViewModel(GraphConnector connector, GraphNodeViewModelBase node) : base(connector, node)
        {
            // The filter compares by reference, since the port is cast to object, so events for
            // other ports are ignored.
            PubSubEvents.EventAggregator.Subscribe<ChipPortConfigurationLoadedEvent>(x => (object)x.Port == Connector.InternalEntity, m => UpdateUI());
        }

        public APhyPort APhyPort { get => (APhyPort)Connector.InternalEntity; }

        public override string Title
        {
            get => APhyPort.ToString();
        }

        public bool IsEnabled
        {
            get => APhyPort.Enabled;
        }

        public string Gear
        {
            get => APhyPort.LinkGear?.ToText() ?? string.Empty;
        }

        public string CableType
        {
            get => APhyPort.CableType?.GetDisplayName() ?? string.Empty;
        }

        public string DetailsString
        {
            // Empty parts are trimmed away: Gear "A" with no cable type gives "A, " and then "A";
            // both empty gives an empty string.
            get => string.Join(", ", Gear, CableType).Trim(',',' ');
        }

        private void UpdateUI()
        {
            ViewModelBaseExtended.InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(Gear));
                RaisePropertyChanged(nameof(CableType));
                RaisePropertyChanged(nameof(DetailsString));
            });
        }
    }
}
