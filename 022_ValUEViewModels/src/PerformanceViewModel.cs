/*
 * Lists a metrics view model for each non-empty port across all of the host's port containers. The
 * list is rebuilt whenever discovery completes or a port is added or removed. While the tab is
 * loaded, a timer refreshes every port's metrics once a second. HandleTabLoaded and
 * HandleTabUnloaded start and stop that timer.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using ValUE.Business;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Common;
using Privito.Common.Threading;

namespace ValUE.ViewModels
{
    public class PerformanceViewModel : ViewModelBaseExtended
    {
        private NonoverlayTimer _refreshTimer;

        public TreeViewModel Tree { get; }

        public PerformanceViewModel()
        {
            // The interval is 1000 milliseconds, and the callback is Refresh.
            _refreshTimer = new NonoverlayTimer(Refresh, 1000);
            EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(e => { UpdatePorts(); });
            EventAggregator.Subscribe<PortAddedEvent>(e => { UpdatePorts(); });
            EventAggregator.Subscribe<PortRemovedEvent>(e => { UpdatePorts(); });

            UpdatePorts();
        }

        private IEnumerable<PerformancePortViewModel> _ports;
        public IEnumerable<PerformancePortViewModel> Ports
        {
            get { return _ports; }
            set { SetProperty(ref _ports, value); }
        }

        public void HandleTabLoaded()
        {
            _refreshTimer.Start();
        }

        public void HandleTabUnloaded()
        {
            _refreshTimer.Stop();
        }

        void UpdatePorts()
        {
            // Each update builds a fresh array, replacing the previous port view models rather
            // than patching them, so SetProperty sees a new reference.
            Ports = Host.Instance.PortContainers
                .SelectMany(x => x.Ports)
                .Where(x => !x.IsEmpty)
                .Select(x => new PerformancePortViewModel(x)).ToArray();
        }

        public ICommand RefreshCommand
        {
            get { return new RelayCommand(Refresh); }
        }

        void Refresh()
        {
            foreach (var port in Ports)
            {
                // Each port's change notifications are raised through InvokeUI, one call per port.
                InvokeUI(() => port.Refresh());
            }
        }
    }
}
