/*
 * Holds the virtual channel routing table of one CSI port. The constructor takes the port's routes
 * manager, builds one row per enabled physical port and per northbound CSI port of the same chip,
 * and starts a first refresh. Refreshes run on a worker and are dropped while one is running. They
 * act only for southbound ports, reloading the manager and then each row. Writing and applying
 * mappings go straight to the routes manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Tools.Common;
using Tools.Mvvm;
using ValUE.Business;
using Privito.Abstractions;
using Privito.Common.Threading;

namespace ValUE.ViewModels
{
    public class VirtualChannelsViewModel : ViewModelBaseExtended
    {
        private CsiPort _csiPort;
        private ThreadSafeGuard _refreshingGuard;

        public VirtualChannelsViewModel(CsiPort csiPort)
        {
            _csiPort = csiPort;
            _refreshingGuard = new ThreadSafeGuard();
            // Must be set before the rows are built, because each row constructor reads its routes
            // from this manager.
            VCRoutesManager = _csiPort.VCRoutesManager;
            // Each row pairs a source port with this CSI port as target. OfType<ChipPort> turns
            // the northbound CSI ports into ChipPort items, the type each row takes as its source
            // port.
            Rows = _csiPort.Chip
                .Ports
                .Where(x => x.Type == LinkType.Phy && x.Enabled == true)
                .Concat(_csiPort.Chip.CsiPorts.Where(x => x.Side == PortSide.Northbound).OfType<ChipPort>())
                .Select(x => new VcRoutesRowViewModel(this, x, CSIPort)).ToObservableCollection();

            // Runs after Rows is assigned, because the worker's Refresh iterates the rows.
            RefreshAsync();
        }

        #region SelectedSource Property

        VirtualChannelViewModel selectedSource;

        public VirtualChannelViewModel SelectedSource
        {
            get { return selectedSource; }
            set { SetProperty(ref selectedSource, value); }
        }


        #endregion

        public ValUE.Business.Csi.VCRoutesManager VCRoutesManager { get; }

        #region Rows Property

        ObservableCollection<VcRoutesRowViewModel> rows = new ObservableCollection<VcRoutesRowViewModel>();

        public ObservableCollection<VcRoutesRowViewModel> Rows
        {
            get { return rows; }
            set { SetProperty(ref rows, value); }
        }

        #endregion

        public CsiPort CSIPort
        {
            get
            {
                 return _csiPort;
            }
        }

        private void Refresh()
        {
            if (_csiPort.Side == PortSide.Southbound)
            {
                // The manager is reloaded first so that the row mappings read the current routes.
                VCRoutesManager.Refresh();
                foreach (var route in Rows)
                {
                    route.Refresh();
                }
            }
        }

        public void RefreshAsync()
        {
            bool locked = false;
            Task.Run(() =>
            {
                locked = _refreshingGuard.TryLock();
                if (locked)
                    Refresh();
            })
            .ContinueWith(x =>
            {
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }

        public void WriteMappings()
        {
            VCRoutesManager.WriteAllRoutes();
        }

        public void ApplyMapping(VirtualChannelViewModel source, VirtualChannelViewModel target)
        {
            VCRoutesManager.ApplyRoute(source.Entity, target.Entity);
        }
    }
}
