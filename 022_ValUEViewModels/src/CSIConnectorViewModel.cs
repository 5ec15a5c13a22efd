/*
 * Presents a connector backed by a CSI port, showing its PHY type, state and active flag. It
 * listens for configuration-loaded and port-changed events for its own port and raises the
 * affected properties again on the UI thread.
 */
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Graphs2;
using Privito.Communication.APhy;
using Privito.Helpers;

namespace ValUE.ViewModels
{
    public class CSIConnectorViewModel : ConnectorViewModelBase
    {
        private CsiPort _port = null;

        public CSIConnectorViewModel(GraphConnector connector, GraphNodeViewModelBase node) : base(connector, node)
        {
            // The cast gives null when the entity is not a CsiPort; Title then falls back to the
            // base text.
            _port = connector.InternalEntity as CsiPort;

            PubSubEvents.EventAggregator.Subscribe<ChipPortConfigurationLoadedEvent>(x => x.Port == _port, m => UpdateUI());
            PubSubEvents.EventAggregator.Subscribe<ChipPortChangedEvent>(x => x.Port == _port, m => UpdateUI());
        }
        
        public override string Title
        {
            get => _port?.ToString() ?? base.Title;
        }

        public string PhyType
        {
            // A missing Settings or PhyType, or any other enum value, yields an empty string.
            get =>_port.Settings?.PhyType switch
            {
                CsiPhyTypeEnum.DPHY => "D-PHY",
                CsiPhyTypeEnum.CPHY => "C-PHY",
                _ => string.Empty,
            };
        }

        public string DetailsString
        {
            get => PhyType;
        }

        public CsiStateEnum State => _port.State ?? CsiStateEnum.Unconfigured;

        public bool IsEnabled
        {
            get => _port.IsActive;
        }

        private void UpdateUI()
        {
            ViewModelBaseExtended.InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(IsEnabled));
                RaisePropertyChanged(nameof(PhyType));
                RaisePropertyChanged(nameof(DetailsString));
                // Raising Self makes bindings that go through the whole object read it again.
                RaisePropertyChanged(nameof(Self));
            });
        }
    }
}
